/*
 * Fills a purchase popup for one offer. A resource offer shows a localized header, a count and
 * pack and icon sprites. A booster offer shows its name and an icon that opens the booster info
 * popup. The price turns red, with a grey gem, when one unit is unaffordable.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyResourceWindow : PopupWindow<IOffer>
{
    public Text headerText;
    public Text buyText;
    public Text costOneText;
    public Text countText;
    public Image resImage;
    public Image gemOneIcon;
    public Image resIcon;
    public Button buyOneButton;
    public Button closeButton;
    public Button iconButton;

    public override void Fill(IOffer offer)
    {
        var countFormat = Localization.GetLocale("shop.purchase.resourceMulti", LocalizationDataType.ui);
        if (offer is ResourceOffer)
        {
            var resourceOffer = offer as ResourceOffer;
            var resource = resourceOffer.target as UpgradeResource;
            // The header key is the lowercased colour followed by "Resource.title".
            headerText.text = string.Format("{0}", Localization.GetLocale(resource.color.ToString().ToLower() + "Resource.title", LocalizationDataType.ui));
            countText.text = string.Format(countFormat, resource.count) + " ?";
            resImage.SetSprite(TagEnum.resource, resource.color + "_pack");
            resIcon.SetSprite(TagEnum.resource, resource.iconName());
        }
        else if (offer is BoosterOffer)
        {
            var boosterOffer = offer as BoosterOffer;
            var booster = boosterOffer.target as ConsumableContainer;
            headerText.text = booster.name;
            buyText.text = booster.name;
            resImage.SetSprite(TagEnum.consumable, booster.iconName);
            connectionCollector.add = iconButton.ClickStream().Listen(() =>
            {
                PopupController.Show<ConsumableContainer>(PopupType.BoosterInfo, boosterOffer.target as ConsumableContainer, false);
            });
        }

        // Affordability is checked for a single unit. Gem icon greyness is 1 when unaffordable and
        // 0 otherwise.
        var available = offer.price.Available(primalBody, 1);
        costOneText.text = offer.price.Count.ToString();
        costOneText.color = available ? Color.white : Color.red;
        gemOneIcon.SetBlackAndWhite(available ? 0 : 1, 0f);

        connectionCollector.add = buyOneButton.ClickStream().Listen(() => { });
        connectionCollector.add = closeButton.ClickStream().Listen(Hide);
    }

    /// <summary>
    /// Listeners are cleared before filling again so that click handlers do not pile up.
    /// </summary>
    private void Refill(IOffer offer)
    {
        connectionCollector.DisconnectAll();
        Fill(offer);
    }
}
