/*
 * Drives one random-map level marker. Fill subscribes the marker's icons, timer and animator to
 * the slot's reward, pet-battle and reload state, and sends taps to a reward command or a popup.
 * Every subscription goes into the shared collector, which Fill clears first so that refilling a
 * reused view does not stack handlers. SetBack and UpdateTimer run from those subscriptions, and
 * SpawnResource plays a floating reward label.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RandomLevelView : LevelSlotView
{
	public Image hard;
	public Image noteIcon;
	public Image chestIcon;
	public Image monsterIcon;
	public GameObject resPrefab;

	public override void Fill(LevelSlot slot)
	{
		collector.DisconnectAll();
		SlotData = slot;
		var data = slot as RandomLevelSlot;
		UpdateTimer(data);
		var isTutor = primalBody.tutorialCustomTrigger.randomExploreTutorial.value || slot.id == "TutorialRandomLevel";
		// Combines the reward, pet-battle and reload flags into one value. Item1 is the reward
		// flag, Item2 is the pet-battle flag, and any is true when either of them is set.
		var petBattle = data.haveReward.SelectMany(reward => data.petInBattle, Tuple.Create)
			.SelectMany(a => data.isReloading, (a,reload) => new {a.Item1, a.Item2, reload, any = a.Item1 || a.Item2});
		collector.add = petBattle.Bind(val =>
		{
			chestIcon.SetActiveSafe(val.Item1);
			back.SetActiveSafe(!val.Item1);
			noteIcon.SetActiveSafe(val.any);
			timerContent.SetActive(val.Item2 || val.reload);
			SetBack(val.reload);
			if (val.Item1 && data.chest != null)
			{
				var existChest = GameData.instance.chests.First(c => c.id == data.chest.id);
				chestIcon.SetSprite(TagEnum.campaign, existChest.icon + "_small");
			}
		});
		// Picks the resting animation for the current state, in priority order: chest, then pet,
		// then a reload date still ahead, then tutorial idle or hidden. The listener below plays
		// the matching appear transitions on later changes.
		ResetAllTriggers();
		if (petBattle.value.Item1) SetTrigger("chestIdle");
		else if (petBattle.value.Item2) SetTrigger("petIdle");
		else if (slot.reloadDate.value > primalBody.GetNow()) SetTrigger("timeIdle");
		else SetTrigger(isTutor ? "idle" : "hideIdle");

		collector.add = petBattle.ListenUpdates(val =>
		{
			ResetAllTriggers();
			if (petBattle.value.Item1) SetTrigger("chestAppear");
			else if (petBattle.value.Item2) SetTrigger("cardAppear");
			else if (petBattle.value.reload) SetTrigger("timer");
			else SetTrigger(isTutor ? "appear" : "hide");
			UpdateTimer(data);
			// Re-enables the button that the reward tap below disables.
			startLevel.interactable = true;
		});
		animator.enabled = true;
		collector.add = primalBody.nowIgnoreCutscene.ListenUpdates(val => { UpdateTimer(data); });

		collector.add = ZergEngineTools.ClickStream(startLevel, "TapButton")
			.Listen(() =>
			{
				// A pending reward takes priority over everything else, and the button stays
				// disabled until the next state update.
				if (data.haveReward.value)
				{
					var rewardCommand = new PetBattleReward
					{
						view = this
					};
					GameController.instance.PushCommand(rewardCommand);
					SetTrigger("getChest");
					startLevel.interactable = false;
					return;
				}

				// Either the reload flag or a reload date still in the future opens the skip popup
				// instead of the level preview.
				if (petBattle.value.reload || slot.reloadDate.value > primalBody.GetNow())
				{
					PopupController.Show(PopupType.SkipRandomMarker, (LevelSlot)slot);
					return;
				}

				PopupController.Show(PopupType.PreviewLevel, (ILevelState)data);
			});

		collector.add = data.petId.Bind(val =>
		{
			var pet = primalBody.availablePassives.FirstOrDefault(p => p.id == val);
			if (pet != null)
				noteIcon.SetSprite(TagEnum.pet_card, pet.iconName);
		});
		isNew = SlotData.isNew.value;
		// A new marker shown after both tutorial flags are set starts hidden with stopAnimator
		// set, and the trigger chosen above is cleared.
		if (isNew && primalBody.tutorialCustomTrigger.endPetBattleTutorial.value && primalBody.tutorialCustomTrigger.randomExploreTutorial.value)
		{
			ResetAllTriggers();
			stopAnimator = true;
			animator.SetTrigger("hideIdle");
		}
	}

	private void UpdateTimer(RandomLevelSlot data)
	{
		// While reloading, the countdown runs to reloadDate and the reload skip cost is shown.
		// Otherwise it runs to petBattleEnd and the pet skip cost is shown.
		var timeSpawn = data.isReloading.value ? data.reloadDate.value - primalBody.GetNow() : data.petBattleEnd.value - primalBody.GetNow();
		timerText.text = Utils.FormatDateTime(timeSpawn);
		costText.text = data.isReloading.value
			? data.GetSkipCostByTime(false).ToString()
			: data.GetPetSkipCostByTime().ToString();
	}

	private void SetBack(bool grey)
	{
		// The badge sprite name is the slot icon plus a difficulty suffix, so icon "x" on Hard
		// gives "xhard".
		var name = SlotData.icon;
		switch (SlotData.difficulty)
		{
			case Difficulty.Easy:
				name += "easy";
				back.SetSprite(TagEnum.monster_icons, "Node__circle_red");
				break;
			case Difficulty.Normal:
				name += "medium";
				back.SetSprite(TagEnum.monster_icons, "Node__circle_silver");
				break;
			case Difficulty.Hard:
				name += "hard";
				back.SetSprite(TagEnum.monster_icons, "Node__circle_boss");
				break;
		}

		monsterIcon.SetSprite(TagEnum.monster_icons, SlotData.GetDesc().Icon);
		monsterIcon.SetNativeSize();
		collector.add = hard.SetSprite(TagEnum.monster_icons, name);
		// The greyable material is created once, on the first grey request, and shared by all five
		// images. Later calls only switch its isGrey value, and nothing is greyed before it
		// exists.
		if (cachedMaterial == null && grey)
		{
			cachedMaterial = Instantiate(Resources.Load("Images/FX/Materials/UIGreyable")) as Material;
			hard.material = cachedMaterial;
			back.material = cachedMaterial;
			noteIcon.material = cachedMaterial;
			chestIcon.material = cachedMaterial;
			monsterIcon.material = cachedMaterial;
		}
		if (cachedMaterial != null)
		{
			cachedMaterial.SetFloat("isGrey", grey ? 1 : 0);
		}
	}

	public void SpawnResource(UpgradeResource res)
	{
		var resReward = Instantiate(resPrefab).GetComponent<ResourceView>();
		resReward.transform.SetParent(transform);
		resReward.transform.localPosition = Vector3.zero;
		resReward.transform.localScale = Vector3.one;
		resReward.icon.SetSprite(TagEnum.resource, res.iconName());
		resReward.count.text = res.count.ToString();
		// The label rises 100 units over one second and fades over 1.2 seconds, then destroys
		// itself.
		resReward.transform.DOLocalMoveY(resReward.transform.localPosition.y + 100f, 1f);
		resReward.GetComponent<CanvasGroup>()
			.DOFade(0f, 1.2f)
			.OnComplete(() =>
			{
				Destroy(resReward.gameObject);
			});
	}

	public void OnDisable()
	{
		// Clears pending triggers so they do not fire when the marker is enabled again.
		ResetAllTriggers();
	}

	public void ResetAllTriggers()
	{
		animator.ResetTrigger("chestAppear");
		animator.ResetTrigger("cardAppear");
		animator.ResetTrigger("timer");
		animator.ResetTrigger("idle");
		animator.ResetTrigger("hide");
		animator.ResetTrigger("getChest");
		animator.ResetTrigger("chestIdle");
		animator.ResetTrigger("petIdle");
		animator.ResetTrigger("timeIdle");
		animator.ResetTrigger("hideIdle");
		animator.ResetTrigger("tutorialTimer");
		animator.ResetTrigger("tutorialPet");
		animator.ResetTrigger("tutorialChest");
	}
}
