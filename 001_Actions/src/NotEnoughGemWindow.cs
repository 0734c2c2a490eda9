/*
 * Popup shown when crystals run short. It localizes its three texts. The process button hides any
 * visible card info window, asks the game controller to open the acorn shop section, then hides
 * itself. The close button plays the closing animation instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotEnoughGemWindow : PopupWindow<Acorn> {
	public Button processButton;
	public Button closeButton;
	public Text headerText;
	public Text offerText;
	public Text buttonText;

	public override void Fill(Acorn data) {
		base.Fill(data);
		Localization.Localize(headerText, "inventory.not_enough_crystals.header", LocalizationDataType.ui);
		Localization.Localize(offerText, "inventory.not_enough_crystals.description", LocalizationDataType.ui);
		Localization.Localize(buttonText, "inventory.not_enough_crystals.button", LocalizationDataType.ui);

		connectionCollector.Add(
			processButton.ClickStream("TapButton").Listen(
				() => 
				{
					var cardInfoWindow = PopupController.GetWindow<CardInfoWindow>();
					// The window is checked for both presence and active state, so Hide is only
					// called on a card info window that is currently shown.
					if (cardInfoWindow != null && cardInfoWindow.isActiveAndEnabled)
						cardInfoWindow.Hide();
					gameController.PushCommand(new OpenShop(ShopSection.Acorns, 0.5f));
					Hide();
				}
			)
		);

		connectionCollector.Add(
			closeButton.ClickStream("TapButton").Listen(AnimationClose)
		);
	}
}
