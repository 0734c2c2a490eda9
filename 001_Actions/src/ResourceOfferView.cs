/*
 * Shows a resource offer's pack icon, amount and acorn price, and opens a confirm popup on buy.
 * For any other offer type the fields are left untouched.
 */
using UnityEngine.UI;
using UnityEngine;


public class ResourceOfferView : OfferView
{
    public Image icon;
    public Text resourcesCount;

    public override void Fill(IOffer offer, PurchaseAPI controller)
    {
        // Drops bindings from any earlier Fill, so a reused view reacts only to the current offer.
        connections.DisconnectAll();
        if (offer is ResourceOffer resOffer)
        {
            var resource = resOffer.target as UpgradeResource;
            icon.SetSprite(TagEnum.resource, $"{resource.color}_pack");
            resourcesCount.text = resource.count.ToString();
            price.text = resOffer.priceAcorn.count.ToString();

            connections.Add(
                buy.BindClick(
                    () =>
                    {
                        var confirm = PopupController.Show(PopupType.ConfirmBuy, offer) as BuyConfirm;
                        connections.Add(confirm.closed.Listen(
                            () =>
                            {
                                // Reread after the confirm popup closes, so the label shows the
                                // offer's current acorn price.
                                price.text = resOffer.priceAcorn.count.ToString();
                            }
                        ));
                    }
                )
            );
        }
    }
}
