/*
 * Shop entry for stock offers. Awake localizes the discount label and a two-line description once.
 * Fill sets the price through the base view and, for a StockOffer, the target's name.
 */
using UnityEngine.UI;
using UnityEngine;

public class StockOfferView : OfferView
{
    public Text      name;
    public Text      descText;
    public Text      offTexs;
    public Text      saleText;
    public Image     resIcon;
    public Image     mainImage;
    public Transform cardTransform;

    private GameObject prefabCard;

    public void Awake()
    {
        Localization.Localize(offTexs, "shop.stock.discount", LocalizationDataType.ui);
        var item1 = Localization.GetLocale("shop.stock.item1", LocalizationDataType.ui);
        var item2 = Localization.GetLocale("shop.stock.item2", LocalizationDataType.ui);
        // Each item is prefixed with a dash on its own line.
        descText.text = string.Format("-{0}\n-{1}", item1, item2);
    }

    public override void Fill(IOffer offer, PurchaseAPI controller)
    {
        if (prefabCard != null) Destroy(prefabCard);

        base.Fill(offer, controller);
        if (offer is StockOffer stockOffer)
        {
            name.text = stockOffer.target.name;
        }
    }
}
