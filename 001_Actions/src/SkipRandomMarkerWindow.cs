/*
 * Popup that offers to skip a level slot's reload cooldown. It shows the marker icons, a live
 * countdown and the skip price, and on skip asks the random map controller to clear the reload. A
 * skip is free when the random explore tutorial flag is not set. A paid skip then plays a speed-up
 * animation on the map marker before it opens the level preview.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SkipRandomMarkerWindow : PopupWindow<LevelSlot>
{
	public Image markerIcon;
	public Image monsterIcon;
	public Image hardIcon;
	public Text speedUpText;
	public Text timerText;
	public Text costText;
	public Button skipButton;
	public Button closeButton;

	public void Awake()
	{
		Localization.Localize(speedUpText, "nodeInfo.cooldownNode.speedUp");
	}

	public override void Fill(LevelSlot levelSlot)
	{
		FillIcon(levelSlot);
		var isFree = !primalBody.tutorialCustomTrigger.randomExploreTutorial.value;
		// The price is computed once when the window opens. The countdown below refreshes with
		// primalBody.now, but the shown cost does not change.
		var price = new Acorn(levelSlot.GetSkipCostByTime(false));
		
		connectionCollector.add = primalBody.now.Bind(val =>
		{
			timerText.text = Utils.FormatDateTime(levelSlot.reloadDate.value - val);
			costText.text = price.count.ToString();
		});

		connectionCollector.add = ZergEngineTools.ClickStream(closeButton, "TapButton").Listen(AnimationClose);

		connectionCollector.add = ZergEngineTools.ClickStream(skipButton, "TapButton")
			.Listen(() =>
			{
				// Free skips bypass the funds check. A paid skip the player cannot afford opens
				// the not-enough-crystals popup with a zero amount.
				if (!price.Available(primalBody) && !isFree)
				{
					PopupController.Show(PopupType.NotEnoughCrystals, new Acorn(0));
					return;
				}
				
				// A rejected skip leaves the window open.
				if (!primalBody.randomMapController.TrySkipLevelReload(levelSlot))
					return;
				
				if (isFree)
				{
					AnimationClose();
					return;
				}
				
				gameController.menuProducer.Execute(Process(levelSlot));
				AnimationClose();
			});
	}

	private IEnumerator Process(LevelSlot data)
	{
		// Blocks menu input and the marker's button while the speed-up trigger plays, about 1.6
		// seconds in all. It then opens the event preview or the normal preview, depending on the
		// slot type.
		MainMenu.inst.dimNode.blocksRaycasts = true;
		var view = RandomMapView.Instance.GetMarker(data);
		view.startLevel.interactable = false;
		yield return new BattleWait(0.2f);
		view.animator.SetTrigger("speedUp");
		yield return new BattleWait(1.4f);
		view.startLevel.interactable = true;
		var slot = data as EventSlot;
		
		if (slot != null)
		{
			PopupController.Show(PopupType.EventFightPreview, slot);
		}
		else
		{
			PopupController.Show(PopupType.PreviewLevel, (ILevelState)data);
		}
		MainMenu.inst.dimNode.blocksRaycasts = false;
	}
	
	private void FillIcon(LevelSlot levelSlot)
	{
		// Non-random slots get the wreath marker and no difficulty badge. Random slots get the
		// same difficulty-based badge and circle as the level marker.
		if (!(levelSlot is RandomLevelSlot))
		{
			hardIcon.SetActiveSafe(false);
			monsterIcon.SetSprite(TagEnum.monster_icons, levelSlot.icon);
			markerIcon.SetSprite(TagEnum.monster_icons, "Node__circle_wreath");
			return;
		}
		
		hardIcon.SetActiveSafe(true);
		var name = levelSlot.icon;
		switch (levelSlot.difficulty)
		{
			case Difficulty.Easy:
				name += "easy";
				markerIcon.SetSprite(TagEnum.monster_icons, "Node__circle_red");
				break;
			case Difficulty.Normal:
				name += "medium";
				markerIcon.SetSprite(TagEnum.monster_icons, "Node__circle_silver");
				break;
			case Difficulty.Hard:
				name += "hard";
				markerIcon.SetSprite(TagEnum.monster_icons, "Node__circle_boss");
				break;
		}

		hardIcon.SetSprite(TagEnum.monster_icons, name);
		monsterIcon.SetSprite(TagEnum.monster_icons, levelSlot.GetDesc().Icon);
	}
}
