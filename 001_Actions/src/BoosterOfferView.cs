/*
 * Fills a shop row for a booster offer after the base fill. The buy button opens the booster info
 * popup for the offered consumable instead of buying it directly.
 */
using UnityEngine.UI;

public class BoosterOfferView:OfferView {
	public Image icon;
	public Text boosterName;

	public override void Fill(IOffer offer, PurchaseAPI controller) {
		base.Fill(offer, controller);

		var boosterOffer = offer as BoosterOffer;
		var itemData = boosterOffer.target;

		connections.Add(icon.SetSprite(TagEnum.consumable, boosterOffer.target.iconName));
		boosterName.text = itemData.name;

		connections.Add(buy.BindClick(() =>
			PopupController.Show(PopupType.BoosterInfo, boosterOffer.target as ConsumableContainer)));
	}

}
