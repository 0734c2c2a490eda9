/*
 * Base shop entry view; its Fill sets only the price text, which subclasses extend.
 */
using UnityEngine.UI;
using UnityEngine;

public class OfferView : AbstractGameObject
{
    public Button buy;
    public Text price;
    public Image costIcon;

    public virtual void Fill(IOffer offer, PurchaseAPI controller)
    {
        price.text = offer.price.Count.ToString();
    }
}
