namespace TELVOZO.ExpressionParser
{
    /// <summary>
    /// Represents a single expression delegate
    /// </summary>
    /// <param name="aParams">Parameters of the expression</param>
    /// <returns>result of the expression</returns>
    public delegate double ExpressionDelegate(params double[] aParams);

    /// <summary>
    /// A delegate that supports multiple return values 
    /// </summary>
    /// <param name="aParams">Parameters</param>
    /// <returns>array with results</returns>
    public delegate double[] MultiResultDelegate(params double[] aParams);
}
