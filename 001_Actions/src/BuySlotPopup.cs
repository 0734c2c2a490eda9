/*
 * Shows the configured price of an extra chest slot and wires the popup's two buttons. Buying
 * tries to spend that price through the chest controller and opens the not-enough-crystals popup
 * if that fails. Either button closes this popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuySlotPopup : PopupWindow<ChestSlot>
{

public Text costText;
public Text titleText;
public Text descText;
public Button buySlotButton;
public Button cancelButton;


public void Awake()
{
		titleText.Localize("chest.add.header", LocalizationDataType.ui);
		descText.Localize("chest.add.description", LocalizationDataType.ui);
}


public override void Fill(ChestSlot slot)
{
		int price = primalBody.gameData.battleDesign.chestSlotCost;
		costText.text = price.ToString();

		connectionCollector.Add(buySlotButton.ClickStream().Listen(() =>
		{
				Acorn a = new Acorn(price);
				if (!primalBody.chestController.TryBuyChestSlot(a))
				{
						PopupController.Show<Acorn>(PopupType.NotEnoughCrystals, a);
				}
				// Hide runs whether or not the purchase succeeded, so on failure the shortage
				// popup is left showing in place of this one.
				Hide();
		}));

		connectionCollector.Add(cancelButton.ClickStream().Listen(Hide));
}
}
