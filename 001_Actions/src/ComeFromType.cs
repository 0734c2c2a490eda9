/// <summary>
/// Analytics source of a card.
/// </summary>
public enum ComeFromType
{
    shop
}
