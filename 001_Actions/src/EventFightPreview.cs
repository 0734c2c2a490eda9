/*
 * Shows the pre-fight popup for an event slot. Fill picks the wave count and level decrease for
 * the slot's location type, sets the chest, resource and booster reward icons, the instance
 * effect, title, header and description, and binds a live countdown. Fill also wires the close and
 * start buttons, then runs Process to play one chest sound per reward icon slot.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Purchasing;

using Random = System.Random;

public class EventFightPreview : PopupWindow<EventSlot>
{
	public Button startButton;
	public Button close;
	public Image background;
	public Image nodeIcon;
	public Image effectIcon;
	public List<Image> rewardIcons;
	public List<Image> rewardResIcons;
	public List<Image> rewardBoostIcons;
	/// <summary>
	/// Sprite names for the background, chosen by the marker colour in GetNameSprite.
	/// </summary>
	public string greenBg;
	public string redBg;
	public string blueBg;
	public string purpleBg;
	public Text titleText;
	public Text headerText;
	public Text effectText;
	public Text descriptionText;
	public Text timerText;
	public Text startButtonText;
	public Animator rewardAnimator;

	public void Awake()
	{
		Localization.Localize(startButtonText, "nodeInfo.fight", LocalizationDataType.ui);
	}

	public override void Fill(EventSlot data)
	{
		gameObject.SetActiveFast(true);

		LocalMarkerDescription desc = data.GetDesc();
		StaticGD staticData = primalBody.gameData.battleDesign;
		int maxWaves = 0;
		int levelDecrease = 0;
		switch (desc.locationType) {
			case LocationType.Dungeon:
				maxWaves = staticData.DungeonMaxWaves;
				levelDecrease = staticData.DungeonStartLevelDecrease;
				break;
			case LocationType.RandomDeck:
				maxWaves = staticData.RandomDeckMaxWaves;
				levelDecrease = staticData.RandomDeckCardLevelDecrease;
				break;
			case LocationType.ChampionArena:
				maxWaves = staticData.ChampionArenaMaxWaves;
				levelDecrease = staticData.ChampionArenaStartLevelDecrease;
				break;
		}

		// Chest icons fill rewardIcons by index, so the list must hold at least as many images as
		// the slot has rewards.
		var rewards = data.GetRewardList();
		for (int i = 0; i < rewards.Count; i++)
		{
			Chest chest = primalBody.gameData.chests.First(c => c.id == rewards[i].Chest);
			rewardIcons[i].SetSprite(TagEnum.campaign, chest.icon + "_small");
		}

		// Takes the first reward group that is neither EXP nor gem; if none exists, the icons are left as they are.
		var rewardResIcon = data.GetRewards().FirstOrDefault(r => r.Key != "EXP" && r.Key != "gem")?.FirstOrDefault().sprite;
		if (rewardResIcon != null)
		{
			foreach (var rewardResIcon_ in rewardResIcons)
			{
				rewardResIcon_.SetSprite(TagEnum.resource, rewardResIcon);
			}
		}

		// Booster icons are visible only while the boosterTutorial trigger value is true.
		foreach (var boostIcon in rewardBoostIcons)
		{
			boostIcon.SetActiveSafe(primalBody.tutorialCustomTrigger.boosterTutorial.value);
		}

		// Uses the same split as the result window: more than 6 waves selects the 9-node preview
		// animation.
		rewardAnimator.SetTrigger(maxWaves > 6 ? "node9_preview" : "node6_preview");

		// Only the first effect is shown; with no effects the icon is hidden and the text cleared.
		var effectId = data.effects.FirstOrDefault();
		effectIcon.gameObject.SetActiveFast(effectId != null);
		if (effectId == null)
		{
			effectText.text = string.Empty;
		}
		else
		{
			var effect = Utils.GetElementById(primalBody.gameData.instaceEffectPrototypes, effectId);
			effectIcon.SetSprite(TagEnum.preview_bg, effect.icon);
			effectText.text = Localization.GetLocale("nodeInfo.effects."+effectId, LocalizationDataType.instanceEffects);
		}

		var locale = string.Format("nodeInfo.{0}.", desc.locationType);

		Localization.Localize(titleText, locale + "title", LocalizationDataType.ui);
		// Builds "<title>: <maxWaves> <waves label>", e.g. a 9-wave node gives "<title>: 9 <waves
		// label>".
		headerText.text = string.Format("{0}: {1} {2}", titleText.text, maxWaves, Localization.GetLocale("nodeInfo.waves", LocalizationDataType.ui));
		// The description's level is the player level minus the decrease, never below 1: level 3
		// with a decrease of 5 gives 1.
		descriptionText.text = string.Format(Localization.GetLocale(locale + "desc", LocalizationDataType.ui), Math.Max(1, primalBody.level.value - levelDecrease));

		connectionCollector.add = background.SetSprite(TagEnum.preview_bg, GetNameSprite(desc.collor));
		nodeIcon.SetSprite(TagEnum.monster_icons, data.icon);

		// Re-runs on each change of the current time, showing activeDate minus now as the
		// remaining time.
		connectionCollector.add = primalBody.nowIgnoreCutscene.Bind(val => 
		{
			timerText.text = Utils.FormatDateTime(data.activeDate.value - val);
		});

		connectionCollector.add = ZergEngineTools.ClickStream(close, "TapButton").Listen(AnimationClose);

		// Evaluated once during Fill, so a chest slot freed while the popup is open does not
		// change the start button's behaviour.
		var hasSlot = primalBody.chestSlotStatus.Any(cell => cell.status.value == ChestSlotStatus.Empty);
		connectionCollector.add = ZergEngineTools.ClickStream(startButton, "TapButton").Listen(() =>
		{			
			// With a free chest slot the fight starts; otherwise the LevelWithoutChest popup opens
			// with the same slot.
			if (hasSlot)
			{
				AnimationClose();
				RandomMapView.Instance.StartMarker(data);
			}
			else
			{
				PopupController.Show<ILevelState>(PopupType.LevelWithoutChest, data, true);
			}
		});
		StartCoroutine(Process());
	}

	/// <summary>
	/// Any maps to the green background; a colour not listed returns null.
	/// </summary>
	string GetNameSprite(CollorType color)
	{
		switch (color)
		{
			case CollorType.Red:
				return redBg;
			case CollorType.Purple:
				return purpleBg;
			case CollorType.Green:
				return greenBg;
			case CollorType.Blue:
				return blueBg;
			case CollorType.Any:
				return greenBg;
		}

		return null;
	}

	/// <summary>
	/// Waits 0.87 s before each sound, once per image in rewardIcons, whatever the number of
	/// rewards.
	/// </summary>
	IEnumerator Process()
	{
		foreach (var reward in rewardIcons)
		{
			yield return new WaitForSeconds(0.87f);
			SoundManager.PlaySoundUI("EventPreviewChestAppear");
		}
	}
}
