/*
 * Fills one shop row for an acorn offer with its icon, the count it grants and the localized
 * price. A discount badge and the count without the bonus are shown only when benefitPercent is
 * non-zero. The buy button opens the purchase confirmation popup for this offer.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Вью для отображения акорнов в списке магазина
/// </summary>
public class AcornOfferView: OfferView {
	public Image icon;
	public Text resourcesCount;
	public Text withoutBenefitCountCount;
	public Text discountText;
	public GameObject discont;

	public override void Fill(IOffer offer, PurchaseAPI controller) {
		AcornOffer acornOffer = offer as AcornOffer;
		if (acornOffer != null) {
			Acorn target = acornOffer.target;
			icon.SetSprite(TagEnum.shop, acornOffer.icon);
			resourcesCount.text = string.Format("x{0}", target.count);
			withoutBenefitCountCount.SetActiveSafe(acornOffer.benefitPercent != 0);
			discont.SetActive(acornOffer.benefitPercent != 0);
			price.text = controller.GetLocalizePriceString(acornOffer.id);
			// When benefitPercent is 0, both texts stay hidden and keep whatever values they held
			// before.
			if (acornOffer.benefitPercent != 0)
			{
				withoutBenefitCountCount.text = string.Format("x{0}", acornOffer.withoutBenefitCount);
				discountText.text = string.Format("+{0}%", acornOffer.benefitPercent);
			}
			
			connections.Add(buy.BindClick(() => PopupController.Show<IOffer>(PopupType.ConfirmBuy, offer)));
		}
	}
}
