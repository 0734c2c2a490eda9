/// <summary>
/// Analytics direction of a currency or item flow: gained or spent.
/// </summary>
public enum ComeType
{
    income,
    decome
}
