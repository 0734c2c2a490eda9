using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Shop screen: one toggle and one offer list per ShopSection (in ShopSection order), filled
/// from the trader's offers; only the list of the selected toggle is shown.
/// </summary>
public class ShopController : MenuScreen
{
	public List<Toggle> toggles = new List<Toggle>();
	public List<OfferListView> sections = new List<OfferListView>();

	public override void Show(bool state, string id = "")
	{
		base.Show(state, id);
		if (!state)
			return;

		var trader = primalBody.traderController;
		var offers = new[] { trader.cards, trader.chests, trader.acorns, trader.resources, trader.boosters };
		for (int i = 0; i < sections.Count && i < offers.Length; i++)
			sections[i].Fill(offers[i], TraderController.purchaseController);

		for (int i = 0; i < toggles.Count; i++)
		{
			var index = i;
			collector.add = toggles[i].ToggleStream().Listen(on =>
			{
				if (on)
					ShowSection(index, true);
			});
		}
		SwtichToggle((int) ShopSection.Cards);
	}

	/// <summary>
	/// Selects (or with isOn false, deselects) the section's toggle and shows only the selected
	/// section's list.
	/// </summary>
	public void SwtichToggle(int index, bool isOn = true)
	{
		if (index < toggles.Count)
			toggles[index].isOn = isOn;
		ShowSection(index, isOn);
	}

	void ShowSection(int index, bool isOn)
	{
		for (int i = 0; i < sections.Count; i++)
			sections[i].gameObject.SetActive(isOn && i == index);
	}
}
