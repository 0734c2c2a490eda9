/*
 * Drives a popup that previews a level before a fight. Show sets the title, level and difficulty
 * text, then either fills the monster packs, reward grid and island effect, or, for a random-map
 * slot once pet battles are unlocked, hands over to ShowPetContent so the player can pick a pet to
 * send or manage one already fighting. Most click handlers and bindings go into
 * connectionCollector, which Show empties first, so reopening the window drops the previous
 * level's handlers. SwitchState sets panel visibility and must run before FillMonsters and
 * FillModifierEffect, because both read or override what it sets. FillRewards then moves the
 * resource grid, start button and reward label between fixed anchored positions according to the
 * rewards shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using TKGameCore;
using UnityEngine.UI;

public class FightPreviewView : PopupWindow<ILevelState>
{
	public Button startButton;

	public Button close;

	public Button sendPetButton;

	public Text title;

	public Text mod;

	public Text lvl;

	public Text levelText;

	public Text lvlPet;

	public Text lvlPetText;

	public Text rewardText;

	public Text fightText;

	public Text noSlots;

	public AbstractGrid resources;

	public Image bg;

	public Image chestIcon;

	public Image modIcon;

	public List<PackView> packs;

	public GameObject packContent;

	public PreFightMonsterView mainMonster;

	public string greenBg;

	public string redBg;

	public string blueBg;

	public string purpleBg;

	public RectTransform mobPreview;

	public Image mobPreviewIcon;

	public Image mobPreviewHpBar;

	public Image mobPreviewLeftArrow;

	public Image mobPreviewRightArrow;

	public Text mobPreviewName;

	public Text mobPreviewType;

	public Text mobPreviewHp;

	public AbstractGrid abilitiesAbstractGrid;

	public HorizontalLayoutGroup horizontalGroup;

	public HorizontalLayoutGroup horizontalGroupForLvlText;

	public TableViewHorizontal petTable;

	public GameObject petContent;

	public GameObject petViewPrefab;

	public GameObject defaultContent;

	public GameObject modContent;

	public GameObject petLevelContent;

	public CardViewCell pcChoosen;

	public Text pclvl;

	public Text pclevelText;

	public Text pcTime;

	public Text pcTimeInBattle;

	public Text pcSend;

	public Text speedUpText;

	public Text cancelText;

	public Text sendConfirmText;

	public Text skipCost;

	public Text emptyText;

	public Image fillImage;

	public Image chestWithPetImage;

	public Button sendButton;

	public Button stopButton;

	public Button skipButton;

	/// <summary>
	/// Set by SwitchState. FillModifierEffect reads it so the island-effect panel stays hidden
	/// while the pet panel is showing.
	/// </summary>
	private bool isPetContent;

	private PreFightMonsterView currentMonsterView;

	/// <summary>
	/// Pet picked from the list of pets not yet sent. It starts null, ShowPetContent resets it to
	/// null, and its binding makes sendButton interactable only while it holds a pet.
	/// </summary>
	private Cell<PassiveContainer> currentPet = new Cell<PassiveContainer>(null);

	/// <summary>
	/// These rect transforms are looked up on the first Show and reused after that. Show and
	/// FillRewards move them between the anchored positions below.
	/// </summary>
	private RectTransform rectTransformResources;

	private RectTransform rectTransformButton;

	private RectTransform rectTransformDifficult;

	private RectTransform rectTransformLevelText;

	private RectTransform rectTransformLvlText;

	private RectTransform rectTransformPackMoster;

	private RectTransform rectTransformRewardText;

	/// <summary>
	/// True when the current reward list has a gem group. It selects the smaller resource prefab,
	/// zero grid spacing and the gem-specific anchored positions.
	/// </summary>
	private bool withGem;

	/// <summary>
	/// Fixed anchored positions swapped in by Show and FillRewards. The WithChest variants apply
	/// when a chest reward is shown. The Random variants apply only to random slots with
	/// petInBattleTutorial set; the Campaing variants apply to every other level.
	/// </summary>
	private Vector2 ancherPosResourcesWithoutChest = new Vector2(-214.8f, -319.7f);

	private Vector2 ancherPosButtonStartWithoutChest = new Vector2(-447.5f, 155f);

	private Vector2 ancherPosResourcesWithChest = new Vector2(-8.9f, -319.7f);

	private Vector2 ancherPosResourcesWithChestAndGem = new Vector2(-8.9f, -290f);

	private Vector2 ancherPosButtonStartWithChest = new Vector2(-276f, 155f);

	private Vector2 ancherPosDifficultRandom = new Vector2(490f, 371f);

	private Vector2 ancherPosDifficultCampaing = new Vector2(0f, 306f);

	private Vector2 ancherPosLevelTextRandom = new Vector2(279f, -81.1f);

	private Vector2 ancherPosLvlTextRandom = new Vector2(814f, -38f);

	private Vector2 ancherPosRewardText = new Vector2(0f, 0f);

	private Vector2 ancherPosRewardTextWithGem = new Vector2(0f, 10f);

	private Vector2 ancherPosPackRandom = new Vector2(0f, -40.5f);

	private Vector2 ancherPosPackCampaing = new Vector2(0f, 4f);

	/// <summary>
	/// Holds the ability-icon sprite bindings made while filling the monster overlay. FillMonsters
	/// adds it to connectionCollector.
	/// </summary>
	private ConnectionCollector enemyPreviewCollector = new ConnectionCollector();

	/// <summary>
	/// Sets the static labels once per instance. pclevelText and lvlPetText share the same locale
	/// key.
	/// </summary>
	public void Awake()
	{
		Localization.Localize(rewardText, "nodeInfo.reward");
		Localization.Localize(fightText, "nodeInfo.fight");
		Localization.Localize(mod, "nodeInfo.effects.none");
		Localization.Localize(pcTimeInBattle, "nodeInfo.sendFriend_choice.timer");
		Localization.Localize(pcSend, "nodeInfo.sendFriend_choice.send_confirm");
		Localization.Localize(sendConfirmText, "nodeInfo.sendFriend.send");
		Localization.Localize(emptyText, "nodeInfo.sendFriend_choice.pickFriend");
		Localization.Localize(noSlots, "no_slots");
		Localization.Localize(pclevelText, "friendLevelForRandom");
		Localization.Localize(speedUpText, "nodeInfo.sendFriend_inProgress.speedUp");
		Localization.Localize(cancelText, "nodeInfo.sendFriend_inProgress.cancelNew");
		Localization.Localize(lvlPetText, "friendLevelForRandom");
	}

	public override void Show(bool s, ILevelState data)
	{
		// Drops the handlers from the previous showing before base.Show, so opening the window
		// again does not stack listeners. When hiding, nothing else runs.
		connectionCollector.DisconnectAll();
		base.Show(s, data);
		if (!s)
		{
			return;
		}
		// Unity's overloaded == null keeps a cached transform until it is destroyed. Each
		// reference is resolved from its widget once and reused on later shows.
		rectTransformResources = ((!(rectTransformResources == null)) ? rectTransformResources : (resources.gameObject.transform as RectTransform));
		rectTransformButton = ((!(rectTransformButton == null)) ? rectTransformButton : (startButton.transform as RectTransform));
		rectTransformDifficult = ((!(rectTransformDifficult == null)) ? rectTransformDifficult : (lvl.transform.parent.transform as RectTransform));
		rectTransformLevelText = ((!(rectTransformLevelText == null)) ? rectTransformLevelText : (levelText.transform as RectTransform));
		rectTransformLvlText = ((!(rectTransformLvlText == null)) ? rectTransformLvlText : (lvl.transform as RectTransform));
		rectTransformPackMoster = ((!(rectTransformPackMoster == null)) ? rectTransformPackMoster : (horizontalGroup.gameObject.transform as RectTransform));
		rectTransformRewardText = ((!(rectTransformRewardText == null)) ? rectTransformRewardText : rewardText.rectTransform);
		LocalMarkerDescription desc = data.GetDesc();
		// Clearing currentMonsterView and hiding the overlay means the first tap on any monster
		// opens the overlay again instead of hitting ShowOverlay's early return.
		currentMonsterView = null;
		mobPreview.gameObject.SetActive(false);
		connectionCollector.add = bg.SetSprite(TagEnum.preview_bg, GetNameSprite(desc.collor));
		title.text = desc.name;
		bool isRandomLevel = data is RandomLevelSlot;
		// The pet button appears only for random-map slots once petInBattleTutorial is set. The
		// same condition picks the pet-aware layout below.
		ReactiveUI.SetActiveSafe(sendPetButton, isRandomLevel && primalBody.tutorialCustomTrigger.petInBattleTutorial.value);
		if (isRandomLevel && primalBody.tutorialCustomTrigger.petInBattleTutorial.value)
		{
			Chest chestPrototype = primalBody.chestController.GetChestPrototype(battleDesign.RandomMap2);
			connectionCollector.add = chestWithPetImage.SetSprite(TagEnum.campaign, chestPrototype.icon + "_small");
		}
		// The displayed level is at least 1, so a level of 0 or below shows as 1.
		int levelNumber = Math.Max(1, data.level);
		if (isRandomLevel)
		{
			RandomLevelSlot randomSlot = (RandomLevelSlot)data;
			primalBody.instanceController.RefreshMonsterLevel(data, randomSlot.GetInfo());
			Difficulty diff = randomSlot.difficulty;
			// The difficulty enum name is lowercased to build the locale key after the
			// "difficulty." prefix.
			string locale = Localization.GetLocale("difficulty." + diff.ToString().ToLower());
			if (primalBody.tutorialCustomTrigger.petInBattleTutorial.value)
			{
				horizontalGroupForLvlText.childAlignment = TextAnchor.MiddleLeft;
				rectTransformDifficult.anchoredPosition = ancherPosDifficultRandom;
				rectTransformLevelText.anchoredPosition = ancherPosLevelTextRandom;
				rectTransformLvlText.anchoredPosition = ancherPosLvlTextRandom;
				rectTransformPackMoster.anchoredPosition = ancherPosPackRandom;
				lvl.text = $"<color=#ffffffff>{levelNumber}</color> (<color={Utils.GetComplexityColor(diff)}>{locale}</color>)";
				lvl.fontSize = 49;
				ReactiveUI.SetActiveSafe(petLevelContent, true);
				// Pet level is the slot level minus baseFriendPower, floored at 1. Level 12 with
				// baseFriendPower 5 shows 7; level 3 shows 1.
				lvlPet.text = $"<size={49}><color=#ffffffff>{Math.Max(1, data.level - GameData.bd.baseFriendPower)}</color></size>";
				levelText.fontSize = 49;
			}
			else
			{
				horizontalGroupForLvlText.childAlignment = TextAnchor.MiddleCenter;
				rectTransformDifficult.anchoredPosition = ancherPosDifficultCampaing;
				rectTransformPackMoster.anchoredPosition = ancherPosPackCampaing;
				levelText.fontSize = 60;
				lvl.fontSize = 60;
				lvl.text = $"<color=#ffffffff>{levelNumber}</color> (<color={Utils.GetComplexityColor(diff)}>{locale}</color>)";
				ReactiveUI.SetActiveSafe(petLevelContent, false);
			}
			// If no pet is fighting this slot, the normal view is shown and the pet panel opens
			// only when the button is tapped. If a pet is already fighting, the window goes
			// straight to the pet panel.
			if (!randomSlot.petInBattle.value)
			{
				SwitchState(false, false);
				connectionCollector.add = sendPetButton.ClickStream("TapButton").Listen(delegate
				{
					ShowPetContent(randomSlot);
				});
			}
			else
			{
				ShowPetContent(randomSlot);
			}
		}
		else
		{
			horizontalGroupForLvlText.childAlignment = TextAnchor.MiddleCenter;
			rectTransformDifficult.anchoredPosition = ancherPosDifficultCampaing;
			rectTransformPackMoster.anchoredPosition = ancherPosPackCampaing;
			levelText.fontSize = 60;
			lvl.fontSize = 60;
			lvl.text = "<color=#ffffffff>" + levelNumber + "</color>";
			ReactiveUI.SetActiveSafe(petLevelContent, false);
			SwitchState(false, false);
		}
		if (primalBody.selectedDeck.value == null)
		{
			// Falling back to the first build lets the start handler count ability cards without a
			// null deck.
			primalBody.selectedDeck.value = primalBody.build[0];
		}
		// Computed once when the window opens and captured by the start handler. The level whose
		// id is "TutorialRandomLevel" counts as having a free slot.
		bool hasSlot = primalBody.chestSlotStatus.Any((ChestSlot cell) => cell.status.value == ChestSlotStatus.Empty) || desc.id == "TutorialRandomLevel";
		connectionCollector.add = startButton.ClickStream("TapButton").Listen(delegate
		{
			// Counts the filled ability slots in the selected deck. From chapter 1 on, fewer than
			// 8 blocks the fight with the incomplete-build popup; in chapter 0 any count is
			// allowed.
			int abilityCount = (from c in primalBody.selectedDeck.value.currBuild(CardType.Ability)
				where c.value != null
				select c).Count();
			if (abilityCount < 8 && primalBody.currentChapter.value > 0)
			{
				PopupController.Show(PopupType.IncompleteBuild, false);
			}
			else if (hasSlot || !data.ChestAvailable())
			{
				// The fight starts when a chest slot is free or the level offers no chest;
				// otherwise the LevelWithoutChest popup is shown. gameMode 0 routes to the local
				// map, which takes a MarkerState; other modes route to the random map, which takes
				// a LevelSlot.
				AnimationClose();
				if ((int)data.GetInfo().gameMode == 0)
				{
					LocalMapView.Instance.StartMarker((MarkerState)data);
				}
				else
				{
					RandomMapView.Instance.StartMarker((LevelSlot)data);
				}
			}
			else
			{
				PopupController.Show(PopupType.LevelWithoutChest, data, true);
			}
		});
		// When a pet is in battle, ShowPetContent has already filled the rewards and SwitchState
		// has hidden the effect panel, so these calls run only in the other cases. They come after
		// SwitchState(false, false) because FillMonsters re-enables the packContent that it hid.
		if (!(isRandomLevel && ((RandomLevelSlot)data).petInBattle.value))
		{
			FillMonsters(data, data.level);
			FillRewards(data, petBattle: false);
			FillModifierEffect(data);
		}
		connectionCollector.add = close.ClickStream("TapButton").Listen(AnimationClose);
		// Tapping the overlay itself hides it.
		connectionCollector.add = mobPreview.BindClick(delegate
		{
			mobPreview.gameObject.SetActive(false);
		});
	}

	/// <summary>
	/// Fills the reward grid and positions the chest, grid, start button and reward label. With
	/// petBattle set, the chest icon always uses the RandomMap2 prototype and the EXP and gem
	/// groups are dropped.
	/// </summary>
	private void FillRewards(ILevelState data, bool petBattle)
	{
		Chest chest = data.GetChest();
		if (chest != null)
		{
			connectionCollector.add = chestIcon.SetSprite(TagEnum.chest_ui, chest.icon + "_big");
		}
		if (petBattle)
		{
			Chest chestPrototype = primalBody.chestController.GetChestPrototype(battleDesign.RandomMap2);
			connectionCollector.add = chestIcon.SetSprite(TagEnum.chest_ui, chestPrototype.icon + "_big");
		}
		MarkerState markerState = data as MarkerState;
		// showChest is true for a marker not yet complete that has a chest, and always in a pet
		// battle. It only drives layout; outside pet battles the icon's visibility comes from
		// ChestAvailable just below.
		bool showChest = chest != null && markerState != null && markerState.progress.value != MarkerProgress.Complete;
		showChest = (showChest || petBattle);
		if (!petBattle)
		{
			ReactiveUI.SetActiveSafe(chestIcon, data.ChestAvailable());
		}
		else
		{
			ReactiveUI.SetActiveSafe(chestIcon, true);
			ReactiveUI.SetActiveSafe(noSlots, false);
		}
		resources.Clear();
		List<IGrouping<string, RewardInfo>> list = data.GetRewards();
		if (petBattle)
		{
			list = list.Where((IGrouping<string, RewardInfo> r) => r.Key != "EXP" && r.Key != "gem").ToList();
		}
		withGem = list.Any((IGrouping<string, RewardInfo> r) => r.Key == "gem");
		// Rewards other than gem and EXP are multiplied by bonusResourceTimerMultiplier while the
		// marker has a bonus multiplier.
		int resMult = 1;
		if (markerState != null && markerState.HasBonusMultiplier())
		{
			resMult *= battleDesign.bonusResourceTimerMultiplier;
		}
		resources.verticalSpacing = (withGem ? 0 : -40);
		resources.Link(list, (IGrouping<string, RewardInfo> reward) =>
		{
			ResourceView resourceView = withGem ? Instantiate(Resources.Load<GameObject>("Prefabs/UI/Resources/ResourceSmall")).GetComponent<ResourceView>() : Instantiate(Resources.Load<GameObject>("Prefabs/UI/Resources/Resource")).GetComponent<ResourceView>();
			int count = 0;
			// Each RewardInfo in a group is matched by position to killCount, so the n-th entry
			// uses the n-th enemy's kill count. Entries past the end of killCount count as 0
			// kills.
			int enemyIndex = 0;
			Utils.ForEach(reward, delegate(RewardInfo val)
			{
				int killed = (data.killCount.Count > enemyIndex) ? data.killCount[enemyIndex] : 0;
				// Kill counts above 2 use index 2 of the decrease tables, and gems are never
				// reduced. Each entry is rounded up on its own: count 7 with multiplier 0.5 adds
				// 4, so two such entries total 8, not 7.
				float multiplier = (val.Name == "gem") ? 1f : ((val.Name == "EXP") ? battleDesign.KilledMonsterExpDecrease[Math.Min(killed, 2)] : (battleDesign.KilledMonsterResDecrease[Math.Min(killed, 2)] * resMult));
				count += (int)Math.Ceiling(val.count * multiplier);
				enemyIndex++;
			});
			resourceView.count.text = Utils.GetNumberRepresentation(count).ToString();
			resourceView.icon.SetSprite(TagEnum.resource, reward.FirstOrDefault().sprite);
			return resourceView;
		});
		// With gems, one position is used whatever the chest state. Otherwise the grid takes the
		// chest or no-chest position according to showChest.
		rectTransformResources.anchoredPosition = ((!withGem) ? ((!showChest) ? ancherPosResourcesWithoutChest : ancherPosResourcesWithChest) : ancherPosResourcesWithChestAndGem);
		rectTransformButton.anchoredPosition = (showChest ? ancherPosButtonStartWithChest : ancherPosButtonStartWithoutChest);
		rectTransformRewardText.anchoredPosition = (withGem ? ancherPosRewardTextWithGem : ancherPosRewardText);
	}

	/// <summary>
	/// Shows only the first island effect. The first time any level with effects is previewed, it
	/// pushes the modifier intro cutscene; setting randomEffectUITutorial stops that from
	/// repeating.
	/// </summary>
	private void FillModifierEffect(ILevelState data)
	{
		IIslandEffect islandEffect = data as IIslandEffect;
		ReactiveUI.SetActiveSafe(modContent, islandEffect != null && islandEffect.effects.Any() && !isPetContent);
		if (islandEffect == null)
		{
			return;
		}
		List<string> effects = islandEffect.effects;
		if (effects.Any())
		{
			string text = effects.FirstOrDefault();
			InstanceEffect element = Utils.GetElementById(primalBody.gameData.instaceEffectPrototypes, text);
			mod.text = Localization.GetLocale("nodeInfo.effects." + text, LocalizationDataType.instanceEffects);
			modIcon.SetSprite(TagEnum.preview_bg, element.icon);
		}
		if (effects.Any() && !primalBody.tutorialCustomTrigger.randomEffectUITutorial.value)
		{
			gameController.PushCommand(new PlayCutscene("ModifierIntroMenu", false, false));
			primalBody.tutorialCustomTrigger.randomEffectUITutorial.value = true;
			new DisableTutorMessage
			{
				tutorId = "randomEffectUITutorial"
			}.Send();
		}
	}

	/// <summary>
	/// Opens the monster detail panel beside the tapped view. Another tap on the same view while
	/// the panel is open does nothing; a tap on a different view moves the panel and refills it.
	/// </summary>
	private void ShowOverlay(MonsterInformation mi, PreFightMonsterView view, Vector2 additionalOffset, int monsterLevel)
	{
		if (mobPreview.gameObject.activeSelf && currentMonsterView == view)
		{
			return;
		}
		currentMonsterView = view;
		mobPreview.gameObject.SetActive(true);
		// The level override is set on the value returned by Utils.Clone, not on the mi passed in
		// by the caller, and that value is what GenerateMonster receives.
		mi = Utils.Clone(mi);
		mi.level = monsterLevel;
		Unit carrier = ic.enemies.GenerateMonster(mi);
		RectTransform component = view.GetComponent<RectTransform>();
		// The panel's current y is saved and restored below, so only its x follows the tapped
		// view.
		float y = mobPreview.anchoredPosition.y;
		mobPreview.anchoredPosition = component.anchoredPosition + additionalOffset;
		Vector2 anchoredPosition = mobPreview.anchoredPosition;
		// The shown arrow depends on which side of x 0 the panel lands. Below 0 it shifts 420
		// right and the left arrow is set 64 above the panel's y; otherwise it shifts 420 left and
		// the right arrow is set. For example, x of -300 ends at 120.
		mobPreviewRightArrow.enabled = (anchoredPosition.x >= 0f);
		mobPreviewLeftArrow.enabled = (anchoredPosition.x < 0f);
		if (anchoredPosition.x < 0f)
		{
			anchoredPosition.x += 420f;
			Utils.SetAnchoredPositionY(mobPreviewLeftArrow.rectTransform, anchoredPosition.y + 64f);
		}
		else
		{
			anchoredPosition.x -= 420f;
			Utils.SetAnchoredPositionY(mobPreviewRightArrow.rectTransform, anchoredPosition.y + 64f);
		}
		anchoredPosition.y = y;
		mobPreview.anchoredPosition = anchoredPosition;
		mobPreviewIcon.SetSprite(TagEnum.monster_icons, mi.icon);
		mobPreviewName.text = mi.name;
		mobPreviewType.color = MonsterInfo.GetColorByRole(mi.role);
		mobPreviewType.text = Utils.GetLocalizedRole(mi);
		mobPreviewHpBar.SetSprite(TagEnum.battle_ui, MonsterInfo.GetSpritePathByRole(mi.role));
		// The preview shows a unit at full health, so both numbers come from maxHp.
		mobPreviewHp.text = Utils.GetNumberRepresentation(carrier.maxHp.value) + "/" + Utils.GetNumberRepresentation(carrier.maxHp.value);
		// Every power is attached to the generated unit before the grid reads its name and filled
		// description.
		mi.passiveAbilities.ForEach(delegate(EnemyEffect effect)
		{
			effect.carrier = carrier;
		});
		mi.activeAbilities.ForEach(delegate(EnemyAbility effect)
		{
			effect.carrier = carrier;
		});
		IEnumerable<IEnemyPower> dataSource = mi.passiveAbilities.Cast<IEnemyPower>().Concat(mi.activeAbilities.Cast<IEnemyPower>());
		abilitiesAbstractGrid.Link(dataSource, "Prefabs/UI/MonsterAbilityDescPreview", delegate(IEnemyPower power, AbstractGameObject go)
		{
			string locale = Localization.GetLocale("monsterInfo.castTime");
			string locale2 = Localization.GetLocale("time.seconds");
			enemyPreviewCollector.DisconnectAll();
			MonsterAbilityDesc monsterAbilityDesc = go.GetComponent<MonsterAbilityDesc>();
			monsterAbilityDesc.name.text = power.name;
			monsterAbilityDesc.desc.text = power.filledDescription;
			monsterAbilityDesc.castTime.text = string.Empty;
			if (power is EnemyAbility)
			{
				EnemyAbility enemyAbility = power as EnemyAbility;
				monsterAbilityDesc.castTime.text = $"{locale} {Math.Round(enemyAbility.castTime, 1)} {locale2}";
				Localization.Localize(monsterAbilityDesc.type, "monsterInfo.ability_active");
			}
			else
			{
				Localization.Localize(monsterAbilityDesc.type, "monsterInfo.ability_passive");
			}
			enemyPreviewCollector.add = monsterAbilityDesc.icon.SetSprite(TagEnum.enemy_abilities, power.icon);
			// Abilities not yet in usedMonsterAbilities get the "hidden" animator trigger.
			if (!primalBody.usedMonsterAbilities.Contains(power.id))
			{
				go.GetComponent<MonsterAbilityDesc>().anim.SetTrigger("hidden");
			}
		});
	}

	/// <summary>
	/// Switches to the pet panel and wires it for one of two cases. If a pet is already fighting
	/// this slot, it sets up the timer, skip and stop controls. Otherwise it lists eligible pets
	/// and wires the send button.
	/// </summary>
	private void ShowPetContent(RandomLevelSlot slot)
	{
		SwitchState(true, slot.petInBattle.value);
		pclvl.text = $"{Math.Max(1, slot.level - GameData.bd.baseFriendPower)}";
		connectionCollector.add = primalBody.nowIgnoreCutscene.Bind(delegate(DateTime val)
		{
			skipCost.text = slot.GetPetSkipCostByTime().ToString();
		});
		FillRewards(slot, petBattle: true);
		pcChoosen.view.cardInfo = null;
		currentPet.value = null;
		// The limit is checked once when the panel opens. When the number of pets in the Battle
		// state reaches friendsAdventureMax, sending is refused with a note popup.
		bool petsLimit = (from val in primalBody.availablePassives.OfType<PassiveContainer>()
			where val.battleState.value == PetBattleState.Battle
			select val).Count() >= battleDesign.friendsAdventureMax;
		if (slot.petInBattle.value)
		{
			// Skipping is free until endPetBattleTutorial is set. After that, the cost from
			// GetPetSkipCostByTime must be affordable or the NotEnoughCrystals popup is shown.
			bool isFree = !primalBody.tutorialCustomTrigger.endPetBattleTutorial.value;
			connectionCollector.add = primalBody.globalTime.Bind(delegate
			{
				pcTime.text = Utils.FormatDateTime(slot.petBattleEnd.value - primalBody.GetNow());
				// The fill is the remaining time over the full adventure time. With
				// friendAdventureTime 30 and 12 minutes left, it is 0.4.
				fillImage.fillAmount = Convert.ToSingle((slot.petBattleEnd.value - primalBody.GetNow()).TotalSeconds / TimeSpan.FromMinutes(battleDesign.friendAdventureTime).TotalSeconds);
			});
			// The panel closes as soon as the slot's fight result arrives.
			connectionCollector.add = slot.petFightResult.Listen(AnimationClose);
			connectionCollector.add = skipButton.ClickStream("TapButton").Listen(delegate
			{
				Acorn acorn = new Acorn(slot.GetPetSkipCostByTime());
				if (!isFree && !acorn.Available(primalBody))
				{
					PopupController.Show(PopupType.NotEnoughCrystals, acorn, true);
				}
				else
				{
					primalBody.randomMapController.TrySkipPetFight(slot, isFree);
				}
			});
			connectionCollector.add = stopButton.ClickStream("TapButton").Listen(delegate
			{
				GameController.instance.Sync(new SyncStopPetBattle
				{
					slotId = slot.GetDesc().numericId
				});
			});
			string pet = slot.petId.value;
			// The pet already fighting is found by id among availablePassives and shown on the
			// chosen card.
			PassiveContainer data = primalBody.availablePassives.FirstOrDefault((CardContainerBase val) => val.id == pet) as PassiveContainer;
			FillPetCard(pcChoosen.view, data);
		}
		else
		{
			fillImage.fillAmount = 1f;
			pcTime.text = Utils.FormatDateTime(TimeSpan.FromMinutes(battleDesign.friendAdventureTime));
			GenericDataSource<PassiveContainer, FightPreviewPetCard> dataSource = new GenericDataSource<PassiveContainer, FightPreviewPetCard>();
			// Only unlocked pets whose colour matches the slot's colour are listed.
			IEnumerable<PassiveContainer> target = from val in primalBody.availablePassives
				select val as PassiveContainer;
			IEnumerable<PassiveContainer> enumerable = from tar in target
				where tar.unlocked && tar.color == slot.collor
				select tar;
			dataSource.data = enumerable.ToList();
			dataSource.cellPrefab = petViewPrefab;
			petTable.dataSource = dataSource;
			petTable.debugID = "horizontal01";
			dataSource.fillFactory = delegate(PassiveContainer s, FightPreviewPetCard view)
			{
				// A pet is too weak when its level plus baseFriendPower is below the slot level.
				// Level 4 with baseFriendPower 5 fails on slot level 10, since 9 < 10. Only pets
				// that are free and strong enough get a click handler.
				bool levelTooLow = s.level.value + GameData.bd.baseFriendPower < slot.level;
				bool petFree = s.battleState.value == PetBattleState.Free;
				view.Fill(s, petFree, levelTooLow);
				if (!levelTooLow && petFree)
				{
					view.connections.add = view.button.ClickStream("TapButton").Listen(delegate
					{
						FillPetCard(pcChoosen.view, s);
						currentPet.value = s;
						// The chosen pet moves to pcChoosen and is left out of the list. The list
						// is rebuilt from the full target query, so a pet chosen earlier comes
						// back.
						dataSource.data = (from tar in target
							where tar.id != s.id && tar.unlocked && tar.color == slot.collor
							select tar).ToList();
						petTable.ReloadData(true);
					});
				}
			};
			connectionCollector.add = currentPet.Bind(delegate(PassiveContainer val)
			{
				sendButton.interactable = (val != null);
			});
			connectionCollector.add = sendButton.ClickStream("TapButton").Listen(delegate
			{
				if (petsLimit)
				{
					PopupController.Show(PopupType.Note, new UniRx.Tuple<string, string>("nodeInfo.maxFriends.header", "nodeInfo.maxFriends.description"), true);
				}
				else
				{
					if (currentPet.value != null)
					{
						// With no pet chosen the window just closes; the currentPet binding keeps
						// sendButton non-interactable in that case.
						primalBody.randomMapController.SendPetToBattle(slot, primalBody, currentPet.value.id);
					}
					AnimationClose();
				}
			});
		}
	}

	/// <summary>
	/// Boss markers show one large monster taken from the marker's pack overrides. Other markers
	/// fill up to three packs from GetMonsters. Tapping any monster opens ShowOverlay at slotLevel.
	/// </summary>
	private void FillMonsters(ILevelState data, int slotLevel)
	{
		LocalMarkerDescription desc = data.GetDesc();
		mainMonster.gameObject.SetActive(desc.type == MarkerType.Boss);
		packContent.SetActive(desc.type != MarkerType.Boss);
		List<List<MonsterInformation>> monsters = data.GetMonsters();
		// Two or fewer packs are drawn closer together with -200 spacing; three packs use 0.
		horizontalGroup.spacing = ((monsters.Count > 2) ? 0 : (-200));
		if (desc.type != MarkerType.Boss)
		{
			// At most three packs are shown; any pack index with no data is hidden.
			for (int i = 0; i < 3; i++)
			{
				PackView view = packs[i];
				view.gameObject.SetActive(monsters.Count > i);
				if (monsters.Count <= i)
				{
					continue;
				}
				// Each pack shows at most view.pack.Count monsters, and slots without data are
				// hidden.
				for (int j = 0; j < view.pack.Count; j++)
				{
					PreFightMonsterView monsterView = view.pack[j];
					monsterView.gameObject.SetActive(monsters[i].Count > j);
					if (monsters[i].Count > j)
					{
						monsterView.gameObject.SetActive(true);
						monsterView.icon.SetSprite(TagEnum.monster_icons, monsters[i][j].icon, monsterView.icon.sprite);
						monsterView.icon.SetNativeSize();
						MonsterInformation mi = monsters[i][j];
						connectionCollector.add = enemyPreviewCollector;
						connectionCollector.add = monsterView.onPointerDown.Listen(delegate
						{
							// The pack's local position is passed as the offset because the
							// monster view sits inside its pack.
							RectTransform component = monsterView.transform.parent.GetComponent<RectTransform>();
							ShowOverlay(mi, monsterView, component.localPosition, slotLevel);
						});
					}
				}
			}
			Localization.Localize(levelText, "nodeInfo.level");
		}
		else
		{
			Localization.Localize(levelText, "nodeInfo.boss");
			lvl.text = string.Empty;
			// The boss is the first monster, across all pack overrides, whose monsterType is Boss.
			MonsterInformation boss = desc.packsOverride.SelectMany((PackOverride val) => val.enemies).Select<MonsterReference, MonsterInformation>(GameData.GetMonster).FirstOrDefault((MonsterInformation val) => val.monsterType == MonsterType.Boss);
			if (boss != null)
			{
				mainMonster.icon.SetSprite(TagEnum.monster_icons, boss.icon, mainMonster.icon.sprite);
			}
			mainMonster.icon.SetNativeSize();
			connectionCollector.add = mainMonster.onPointerDown.Listen(delegate
			{
				ShowOverlay(boss, mainMonster, Vector2.zero, slotLevel);
			});
		}
	}

	/// <summary>
	/// Maps the marker colour to a background sprite name. Any uses the green sprite, and any other
	/// value throws ArgumentOutOfRangeException.
	/// </summary>
	private string GetNameSprite(CollorType color)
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
		default:
			throw new ArgumentOutOfRangeException("color", color, null);
		}
	}

	/// <summary>
	/// Shows a pet on a card view with the progress bar and ready arrow hidden and the isGrey
	/// shader value set to 0.
	/// </summary>
	private void FillPetCard(CardView view, CardContainerBase data)
	{
		ReactiveUI.SetActiveSafe(view.content, true);
		view.Fill(data);
		ReactiveUI.SetActiveSafe(view.progressFillBg, false);
		ReactiveUI.SetActiveSafe(view.arrowReady, false);
		if (view.cachedMaterial != null)
		{
			view.cachedMaterial.SetFloat("isGrey", 0f);
		}
	}

	/// <summary>
	/// Sets panel visibility from two flags. isPetContent swaps the default and effect panels for
	/// the pet panel. petInBattle swaps the send button and pet list for skip, stop and the monster
	/// packs. With petInBattle false it hides packContent, so FillMonsters must run after it.
	/// </summary>
	private void SwitchState(bool isPetContent, bool petInBattle)
	{
		this.isPetContent = isPetContent;
		petContent.SetActive(isPetContent);
		ReactiveUI.SetActiveSafe(pcChoosen.view.emptySlot, isPetContent);
		ReactiveUI.SetActiveSafe(modContent, !isPetContent);
		defaultContent.SetActive(!isPetContent);
		ReactiveUI.SetActiveSafe(pcChoosen.view.content, !isPetContent);
		ReactiveUI.SetActiveSafe(skipButton, petInBattle);
		ReactiveUI.SetActiveSafe(stopButton, petInBattle);
		ReactiveUI.SetActiveSafe(sendButton, !petInBattle);
		packContent.SetActive(petInBattle);
		ReactiveUI.SetActiveSafe(petTable, !petInBattle);
	}
}
