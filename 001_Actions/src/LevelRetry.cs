/*
 * Shows the battle result popup and reports whether the player chose to retry. Show reads the
 * level state to pick the win or lose layout and the big or small layout. InstallSettings places
 * the elements, and the Process coroutine then reveals new cards and counts up each reward. The
 * buttons are bound only at the end of Process. Show sets the fields isBig, gettingReward,
 * hasCards and hasGems, and InstallSettings and Process both read them. resPrefabs holds the
 * spawned resource views until Clear or the next Show destroys them.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

public class LevelRetry : PopupWindow<Tuple<ILevelState, bool>>
	, IPointerClickHandler
{
	/// <summary>
	/// Emits true when Retry is pressed, and false for Ok or Complete.
	/// </summary>
	public Stream<bool> result = new Stream<bool>();

	public Text header;
	public Text rewardText;
	public Text noRewardText;
	public Text okText;
	public Text retryText;
	public Text completeText;
	public Text newCardsText;
	public Image bg;
	public Image chest;
	public Image darkText;
	public string win;
	public string def;
	public string winSmall;
	public string defSmall;
	public RectTransform resources;
	public RectTransform resourcesNoReward;
	public Button retry;
	public Button ok;
	public Button complete;
	public GameObject reward;
	public GameObject noReward;
	public Animator animator;
	public GameObject emmiters;
	public RectTransform rays;
	public RectTransform glow;
	public Transform rewardStars;
	//size constraints
	public RectTransform rectTransfWindow;
	public RectTransform headerNoReward;
	public RectTransform rewardTextNoReward;
	public RectTransform rewardWithCards;
	public RectTransform retryTransform;
	public RectTransform okTransform;
	public RectTransform complTransform;
	public Image[] cardsImages;
	public GameObject[] cardsObj;
	public HorizontalLayoutGroup cardsGroup;
	public HorizontalLayoutGroup resourceGroup;
	public VerticalLayoutGroup resourceCrystalsGroup;
	public GameObject chestObjNoReward;

	/// <summary>
	/// Indices 0 to 2 set the card row spacing for 2 cards, 3 cards and any other count. Indices 3
	/// and 4 set the resource row spacing without and with gems.
	/// </summary>
	public int[] spacing = new int[] { 20, -40, -100, -145, -185 };

	/// <summary>
	/// Window sizes for the small layout (no chest, or level already beaten) and the big layout.
	/// The other vectors below come in matching small/big or with/without-cards pairs.
	/// </summary>
	Vector2 sizeDeltaSmall = new Vector2(1338, 782);
	Vector2 sizeDeltaBig = new Vector2(1338, 912);

	Vector2 ancherPosHeaderNoRewardSmall = new Vector2(0, 331);
	Vector2 ancherPosHeaderNoRewardBig = new Vector2(0, 401);

	Vector2 ancherPosRewardTextSmall = new Vector2(0, 138);
	Vector2 ancherPosRewardTextBig = new Vector2(0, 212);

	Vector2 ancherPosRewardChestWithCards = new Vector2(-200, 65);
	Vector2 ancherPosRewardOnlyChest = new Vector2(-240, -66.3f);

	Vector2 scaleOnlyChest = new Vector2(1, 1);
	Vector2 scaleWithCards = new Vector2(0.92f, 0.92f);

	Vector2 ancherPosResWithCards = new Vector2(-121, -153);
	Vector2 ancherPosOnlyRes = new Vector2(-121, 11);
	Vector2 ancherPosResWithGems = new Vector2(-255, -153);

	Vector2 ancherPosGlowAndRaysOld = new Vector2(-277, 2);
	Vector2 ancherPosGlowAndRaysNew = new Vector2(-250, 120);

	Vector2 ancherRewardWithGem = new Vector2(270.9f, 120f);
	Vector2 ancherRewardOld = new Vector2(270.9f, 70f);

	Vector2 ancherPosButtonOkSmall = new Vector2(-237, -200);
	Vector2 ancherPosButtonOkBig = new Vector2(-300f, -283.2f);

	Vector2 ancherPosButtonRetrySmall = new Vector2(237, -200);
	Vector2 ancherPosButtonRetryBig = new Vector2(300f, -283.2f);

	Vector2 ancherPosButtonCompSmall = new Vector2(0, -200);
	Vector2 ancherPosButtonCompBig = new Vector2(0f, -283.2f);

	/// <summary>
	/// Set in Show to true while the level is not yet beaten. A beaten level always gets the small
	/// layout, even if it has a chest.
	/// </summary>
	bool isBig = true;
	bool gettingReward;
	bool hasCards;
	bool hasGems;
	List<GameObject> resPrefabs = new List<GameObject>();

	/// <summary>
	/// Fed by OnPointerClick. Process takes the first click here, or any button tap, to skip the
	/// reward counter animation.
	/// </summary>
	EmptyStream clickStream = new EmptyStream();

	public override bool isCustomAnimation
	{
		get {
			return true;
		}
	}

	public override bool transferrableBetweenBattleAndUI
	{
		get {
			return false;
		}
	}

	void Awake()
	{
		Localization.Localize(noRewardText, "battleResult.reward");
		Localization.Localize(okText, "battleResult.ok");
		Localization.Localize(retryText, "battleResult.retry");
		Localization.Localize(completeText, "battleResult.ok");
	}

	public override void Show(bool s, Tuple<ILevelState, bool> data)
	{
		// Drops the views and subscriptions from the previous showing before the window is
		// activated or deactivated, so hiding also cleans up.
		resPrefabs.ForEach(Destroy);
		connectionCollector.DisconnectAll();
		gameObject.SetActive(s);
		if (!s) {
			return;
		}

		bool isWin = data.Item2;
		
		emmiters.SetActive(isWin);

		Localization.Localize(header, isWin ? "battleResult.header.win" : "battleResult.header.lose");

		var chestData = data.Item1.GetInfo().source.chest;
		gettingReward = chestData != null;
		isBig = !data.Item1.beaten;

		// Reward cards the player does not own yet. For example, rewards [a, b, c] with a already
		// available give [b, c].
		var cards = data.Item1.GetInfo().source.cardsRewardIcon.Where(id => primalBody.availableCards.All(c => c.id != id)).ToList();
		hasCards = cards.Count > 0 && isBig && isWin;
		// The gem layout is chosen when more than two reward items were collected.
		hasGems = ic.collectedRewards.items.Count > 2;

		if (isWin) {
			// The big chest layout needs all three: the chest was received, the level defines a
			// chest, and the level was not beaten before.
			if (ic.chestReceived && gettingReward && isBig) {
				SoundManager.PlaySoundUI("SuccessWindowChest");
				var chestV = GameData.instance.chests.First(val => val.id == chestData.id);
				connectionCollector.add = chest.SetSprite(TagEnum.chest_ui, chestV.icon + "_big");
				Localization.Localize(rewardText, "battleResult.reward");

				if (hasCards) {
					Localization.Localize(newCardsText, "battleResult.newCards");
					// With 2 cards the spacing is 20, with 3 it is -40, and any other count gives
					// -100.
					cardsGroup.spacing = cards.Count == 2 ? spacing[0] : cards.Count == 3 ? spacing[1] : spacing[2];
					// Slots are shown for the card count, but each image's parent stays hidden
					// until Process reveals the cards one at a time.
					for (int i = 0; i < cardsImages.Length; i++) {
						cardsObj[i].SetActiveSafe(cards.Count > i);
						cardsImages[i].transform.parent.SetActiveSafe(false);
					}
				}
				InstallSettings(true, true);
			} else {
				SoundManager.PlaySoundUI("SuccessWindowNoChest");
				Localization.Localize(noRewardText, "battleResult.reward");
				InstallSettings(false, true);
			}
		} else {
			SoundManager.PlaySoundUI("DefeatWindow");
			if (gettingReward && isBig) {
				// On defeat in an unbeaten chest level, a shadow chest shows the missed reward in
				// the big layout.
				connectionCollector.add = chest.SetSprite(TagEnum.chest_ui, "Chest_Shadow");
				InstallSettings(true, false);
			} else {
				InstallSettings(false, false);
			}
		}

		// Uses the same condition as the big-win branch above, so noReward is visible in every
		// other case.
		reward.SetActive(isWin && gettingReward && ic.chestReceived && isBig);
		noReward.SetActive(!reward.activeSelf);

		retry.gameObject.SetActive(!isWin);
		ok.gameObject.SetActive(!isWin);
		complete.gameObject.SetActive(isWin);

		// Process runs on the menu producer. Until it finishes, clicks can only skip animations,
		// because the buttons are not bound yet.
		gameController.menuProducer.Execute(Process(ic.collectedRewards.items, data.Item1));
	}

	/// <summary>
	/// This isBig parameter hides the field of the same name. On defeat with a chest it is true,
	/// while the field only reflects whether the level was beaten.
	/// </summary>
	void InstallSettings(bool isBig, bool isWin)
	{
		newCardsText.SetActiveSafe(hasCards);
		if (isBig) {
			connectionCollector.add = isWin ? bg.SetSprite(TagEnum.campaign, win) : bg.SetSprite(TagEnum.campaign, def);
			animator.SetTrigger(isWin ? "victory" : "defeat");
			chest.SetActiveSafe(true);
			chestObjNoReward.SetActiveSafe(true);
			headerNoReward.anchoredPosition = ancherPosHeaderNoRewardBig;
			rectTransfWindow.sizeDelta = sizeDeltaBig;
			rewardTextNoReward.anchoredPosition = ancherPosRewardTextBig;
			resourceCrystalsGroup.spacing = hasGems ? -40 : 0;
			resources.anchoredPosition = hasGems ? ancherRewardWithGem : ancherRewardOld;
			if (isWin) {
				rewardText.SetActiveSafe(!hasCards);
				rewardWithCards.anchoredPosition = hasCards ? ancherPosRewardChestWithCards : ancherPosRewardOnlyChest;
				rewardWithCards.localScale = hasCards ? scaleWithCards : scaleOnlyChest;
				rays.anchoredPosition = hasCards ? ancherPosGlowAndRaysNew : ancherPosGlowAndRaysOld;
				glow.anchoredPosition = hasCards ? ancherPosGlowAndRaysNew : ancherPosGlowAndRaysOld;
				rewardStars.localPosition = hasCards ? ancherPosGlowAndRaysNew : ancherPosGlowAndRaysOld;;
				rays.SetActiveSafe(true);
				glow.SetActiveSafe(true);
				complTransform.anchoredPosition = ancherPosButtonCompBig;
				// The gem position wins over the cards position, and the cards position wins over
				// the plain position.
				resourcesNoReward.anchoredPosition = hasGems ? ancherPosResWithGems : (hasCards ? ancherPosResWithCards : ancherPosOnlyRes);
				// Gives -185 with gems, otherwise -145.
				resourceGroup.spacing = hasGems ? spacing [4] : spacing [3];
			} else {
				okTransform.anchoredPosition = ancherPosButtonOkBig;
				retryTransform.anchoredPosition = ancherPosButtonRetryBig;
			}
		} else {
			animator.SetTrigger(isWin ? "victory_small" : "defeat");
			chest.SetActiveSafe(false);
			chestObjNoReward.SetActiveSafe(false);
			connectionCollector.add = isWin ? bg.SetSprite(TagEnum.campaign, winSmall) : bg.SetSprite(TagEnum.campaign, defSmall);
			headerNoReward.anchoredPosition = ancherPosHeaderNoRewardSmall;
			rectTransfWindow.sizeDelta = sizeDeltaSmall;
			rewardTextNoReward.anchoredPosition = ancherPosRewardTextSmall;
			resourcesNoReward.anchoredPosition = ancherPosOnlyRes;
			resourceGroup.spacing = spacing [3];
			if (isWin) {
				complTransform.anchoredPosition = ancherPosButtonCompSmall;
				rays.SetActiveSafe(false);
				glow.SetActiveSafe(false);
			} else {
				okTransform.anchoredPosition = ancherPosButtonOkSmall;
				retryTransform.anchoredPosition = ancherPosButtonRetrySmall;
			}
		}
	}

	IEnumerator Process(List<RewardBase> items, ILevelState data)
	{
		// Lets the open animation play before the cards and counters start.
		yield return new BattleWait(1.5);

		// Builds the same unowned-card list as Show. The loop stops at whichever is shorter, the
		// image slots or the card list.
		List<string> cards = data.GetInfo().source.cardsRewardIcon.Where(id => primalBody.availableCards.All(c => c.id != id)).ToList();
		for (int i = 0; i < cardsImages.Length && i < cards.Count; i++) {
			cardsImages[i].transform.parent.SetActiveSafe(true);
			// Looks in locked cards first and falls back to available cards. Creature cards take
			// their icon from mob_info, all other cards from towerinfo.
			var prototype = primalBody.lockedCards.GetElementById(cards[i]) ?? primalBody.availableCards.GetElementById(cards[i]);
			connectionCollector.add = cardsImages [i].SetSprite ((prototype.type == CardType.Creature ? TagEnum.mob_info : TagEnum.towerinfo), prototype.iconName);
			yield return new BattleWait(0.7f);
		}

		bool skipped = false;
		if (items.Count > 0) {
			foreach (RewardBase item in items) {
				SoundManager.PlaySoundUI("ResourceCounter");
				int count = 0;
				var prefab = Instantiate(Resources.Load("Prefabs/UI/Resources/RetryWindowResources")) as GameObject;
				// Only the big chest layout without cards puts counters under resources. Every
				// other case uses resourcesNoReward.
				if (isBig && gettingReward && !hasCards) {
					prefab.transform.SetParent(resources);
				} else {
					prefab.transform.SetParent(resourcesNoReward);
				}
				prefab.transform.localScale = Vector3.one;
				prefab.transform.localPosition = Vector3.one;
				resPrefabs.Add(prefab);
				ResourceViewAnimated view = prefab.GetComponent<ResourceViewAnimated>();
				view.particles.SetActiveSafe(true);
				// Any item that is neither resources nor gems is cast as experience.
				if (item is RewardResources) {
					var ur = (item as RewardResources).content;
					view.icon.SetSprite(TagEnum.resource, ur.iconName(), view.icon.sprite);
					count = ur.count;
					view.particles.GetComponent<ParticleSystemRenderer>().material = Resources.Load("Images/UI/Retry_window_fx/res_mat_" + ur.color) as Material;
				} else if (item is RewardGems) {
					view.icon.SetSprite(TagEnum.resource, "gem");
					count = (item as RewardGems).count;
					view.particles.GetComponent<ParticleSystemRenderer>().material = Resources.Load("Images/UI/Retry_window_fx/res_mat_gem") as Material;
				} else {
					view.icon.SetSprite(TagEnum.resource, "XP");
					count = (item as RewardExperience).count;
					view.particles.GetComponent<ParticleSystemRenderer>().material = Resources.Load("Images/UI/Retry_window_fx/res_mat_XP") as Material;
				}
				view.icon.transform.localScale = new Vector3(1.9f, 1.9f, 1.9f);

				// Counts the label from 0 to count over 2 s with a punch scale. It then waits 2.25
				// s, or until a click on the window or any button tap.
				if (count > 0) {
					var punchTween = view.icon.rectTransform.DOPunchScale(Vector3.one * 0.5f, 2f, 20, 1);
					var floatTween = DOVirtual.Float(0, count, 2f, (interpolated) => {
						view.count.text = Utils.GetNumberRepresentation((int)interpolated) + "";
					});
					yield return new BattleWaitSkippable(2.25f, clickStream.FirstOnly().MergeWith(ok.ClickStream("TapButton"), complete.ClickStream("TapButton"), retry.ClickStream("TapButton")), () => {
						skipped = true;
					});
					// Once set, skipped stays true, so every later item also has its tweens
					// completed as soon as its wait ends.
					if (skipped) {
						floatTween.Complete();
						punchTween.Complete();
					}
				} else {
					view.count.text = "0";
				}
				view.particles.SetActiveSafe(false);
			}
			yield return new BattleWait(0.1f);
			resources.DOPunchScale(Vector3.one * 0.5f, 0.3f, 10, 1);
			// The animator gets the end trigger only when the player skipped.
			if (skipped) {
				animator.SetTrigger("end");
			}
		} else {
			// With no collected items, each reward kind the level offers (gems excluded) is shown
			// with a zero count.
			var rewards = data.GetRewards();
			foreach (var v in rewards.Where(v => v.Key != "gem")) {
				SoundManager.PlaySoundUI("ResourceCounter");
				var prefab = Instantiate(Resources.Load("Prefabs/UI/Resources/RetryWindowResources")) as GameObject;
				if (isBig && gettingReward) {
					prefab.transform.SetParent(resources);
				} else {
					prefab.transform.SetParent(resourcesNoReward);
				}
				prefab.transform.localScale = Vector3.one;
				prefab.transform.localPosition = Vector3.one;
				resPrefabs.Add(prefab);
				ResourceViewAnimated view = prefab.GetComponent<ResourceViewAnimated>();
				view.particles.SetActiveSafe(true);
				view.icon.SetSprite(TagEnum.resource, v.FirstOrDefault().sprite);
				view.icon.transform.localScale = new Vector3(1.9f, 1.9f, 1.9f);

				view.count.text = "0";
				view.particles.SetActiveSafe(false);
			}
			yield return new BattleWait(0.1f);
			resources.DOPunchScale(Vector3.one * 0.5f, 0.3f, 10, 1);
		}
		// Bound only after all animations finish. Retry reports true, and Ok and Complete report
		// false.
		connectionCollector.add = retry.BindClick(() => { ClickAction(true);
		});
		connectionCollector.add = ok.BindClick(() => { ClickAction(false);
		});
		connectionCollector.add = complete.BindClick(() => { ClickAction(false);
		});
	}

	/// <summary>
	/// Emits the choice first, then destroys the spawned views, then signals that the window
	/// closed.
	/// </summary>
	void ClickAction(bool retryLevel)
	{
		result.Send(retryLevel);
		Clear();
		closed.Send();
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		clickStream.Send();
	}

	/// <summary>
	/// Destroys every spawned resource view and empties the list so the next Clear or Show does not
	/// touch them again.
	/// </summary>
	void Clear()
	{
		resPrefabs.ForEach(Destroy);
		resPrefabs.Clear();
	}
}
