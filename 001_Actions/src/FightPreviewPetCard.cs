/*
 * Table cell for a pet card in the fight preview. Fill gives the card its own greyable material,
 * sets the sprite, level text and tutorial id, and binds the pet's battle state to the timer, the
 * in-build icon and the grey effect. The lowLevel and isFreeState flags then decide whether the
 * low-level warning and red background are shown.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Tacticsoft;

public class FightPreviewPetCard : TableViewCell
{
	public GameObject timerContent;
	public Text timerText;
	public Text progress;
	public Text level;
	public Image bg;
	public Image progressFillBg;
	public Image timerIcon;
	public Image inBuildIcon;
	public Image redBg;
	public Button button;
	public Button close;
	public Material cachedMaterial;

	/// <summary>
	/// Reads and writes the TutorialTarget component on the same GameObject, so the cell needs that
	/// component.
	/// </summary>
	public string tutorialId
	{
		get {
			return GetComponent<TutorialTarget>().tutorialId;
		}
		set {
			GetComponent<TutorialTarget>().tutorialId = value; 
		}
	}

	public void Fill(PassiveContainer container, bool isFreeState, bool lowLevel)
	{
		// A fresh material instance per Fill lets greying one card leave the other cards
		// unchanged.
		cachedMaterial = Instantiate(Resources.Load("Images/FX/Materials/UIGreyable")) as Material;
		tutorialId = tutorialId = container.id + "_Card";
		bg.material = cachedMaterial;
		progressFillBg.material = cachedMaterial;
		connections.add = bg.SetSprite(TagEnum.pet_card, container.iconName);
		level.SetContent(container.level + Utils.SetStringFontSize(Localization.GetLocale("inventory.card_level", LocalizationDataType.ui),progress.fontSize - 15));

		var body = GameController.instance.primalBody;
		// The final id is container.id followed by "_Card_BattleTable".
		tutorialId += "_BattleTable";
		connections.add = container.battleState.Bind(val =>
		{
			var isTimer = (val != PetBattleState.Free);
			timerContent.SetActive(isTimer);
			inBuildIcon.SetActiveSafe(body.selectedDeck.value.currBuild(CardType.Passives).FirstOrDefault(p => p.value == container) != null);
			// Greyed while the pet is not free or when its level is too low.
			cachedMaterial.SetFloat("isGrey", isTimer || lowLevel ? 1 : 0);
			if (val == PetBattleState.Battle || val == PetBattleState.Rest)
			{
				timerIcon.SetSprite(TagEnum.ability_card, val == PetBattleState.Battle ? "Friend_icon_battle" : "Friend_icon_rest");
				connections.add = body.globalTime.Bind((double t) => {
					timerText.text = Utils.FormatDateTime(container.restEnd.value - body.GetNow());
				});
			}
		});

		progressFillBg.SetActiveSafe(false);
		// Free and not low level hides the red background; busy and not low level returns and
		// leaves it unchanged; low level shows the fill, the warning text and the red background.
		if (!isFreeState || lowLevel)
		{
			if (!lowLevel)
				return;
			progressFillBg.SetActiveSafe(true);
			Localization.Localize(progress, "nodeInfo.sendFriend_choice.lowLevel", LocalizationDataType.ui);
			redBg.SetActiveSafe(true);
		}
		else {
			redBg.SetActiveSafe(false);
		}
	}
}
