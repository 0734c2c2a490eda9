namespace TELVOZO.ExpressionParser
{
	/// <summary>
	/// Simple interface to get a value
	/// </summary>
	public interface IValue
	{
		/// <summary>
		/// Value is get-only; implementers decide how it is produced.
		/// </summary>
		double Value { get; }
	}
}
