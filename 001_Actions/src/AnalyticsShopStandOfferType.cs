/// <summary>
/// Analytics kind of shop stand an offer was bought from.
/// </summary>
public enum AnalyticsShopStandOfferType
{
    offer_usual
}
