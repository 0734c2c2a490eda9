/// <summary>
/// Declares an internal contract that clears an intruder collector given an influence object.
/// </summary>
interface ISubstance
{
	void ClearIntruder(IConnectionCollector intruder, object influence);
}
