/*
 * Displays one card and routes its input. Fill binds the view to a CardContainerBase and picks
 * either a locked layout or wires up long tap, equip and click streams. BindUpgrade then drives
 * the upgrade arrow from live resource, duplicate and level values. Every subscription goes into
 * the inherited connections collection, which Fill clears first and OnDestroy clears last, so
 * refilling a view never stacks listeners. Awake must run before SetInteractable, because Awake
 * looks up the CanvasGroup.
 */
using System;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class CardView : TutorialTarget, IPointerClickHandler
{
	/// <summary>
	/// Becomes true on the first pointer click and is never set back to false here.
	/// </summary>
	public Cell<bool> turned = new BoolCell(false);
	/// <summary>
	/// Carries this card's index with each click, so a shared listener can tell cards apart.
	/// </summary>
	public Stream<int> clickStream = new Stream<int>();

	public LongTapCatcher longtap;

	public Text   progress;
	public Text   level;
	public Image  bg;
	public Image  emptySlot;
	public Image  arrowReady;
	public Image  progressFill;
	public Image  progressFillBg;
	public Image  levelImage;
	public Button button;
	public Button equipButton;
	public EmptyStream equipStream = new EmptyStream();
	public GameObject content;
	public CardType cadrType;
	public ICardInfo cardInfo;
	public string id;
	public int index;
	private Tween    tween;
	private Vector3  endJump;
	public  bool     blockClick;
	private CanvasGroup canvasGroup;
	private bool     isActive = true;
	private bool     isInteractable = true;
	public Stream<ICardInfo> letMeIn = new Stream<ICardInfo>();
	public Stream<Cell<ICardInfo>> swapCards = new Stream<Cell<ICardInfo>>();
	public Material cachedMaterial;

	/// <summary>
	/// These defaults are used until Awake replaces them with localized text.
	/// </summary>
	protected string LevelString = "Lvl";
	protected string NewCardString = "New";
	private string progressString = string.Empty;
	protected Tween newTween;

	/// <summary>
	/// The string is always stored, but the label is written only while cardInfo holds a
	/// CardContainerBase, and Fill sets that only for unlocked cards.
	/// </summary>
	public void SetProgress(string value)
	{
		progressString = value;
		if (cardInfo is CardContainerBase)
		{
			progress.text = progressString;
		}
	}
	
	public virtual void OnPointerClick(PointerEventData eventData)
	{
		clickStream.Send(index);
		turned.value = true;
	}

	/// <summary>
	/// Compares against the cached flag, which starts true, rather than the GameObject's real
	/// state, and skips the call when they match.
	/// </summary>
	public void SetActive(bool state)
	{
		if(state != isActive)
		{
			isActive = state;
			gameObject.SetActive(isActive);
		}
	}

	public override void Awake()
	{
		base.Awake();
		// Keeps a CanvasGroup that was already assigned and looks one up only otherwise.
		if(canvasGroup == null)
		{
			canvasGroup = GetComponent<CanvasGroup>();
		}

		LevelString = Localization.GetLocale("inventory.card_level");
		NewCardString = Localization.GetLocale("inventory.card_new");
	}

	/// <summary>
	/// Toggles raycast blocking on the CanvasGroup found in Awake; calls that match the cached
	/// flag, which starts true, are skipped.
	/// </summary>
	public void SetInteractable(bool state)
	{
		if(state != isInteractable)
		{
			isInteractable = state;
			canvasGroup.blocksRaycasts = isInteractable;
		}
	}

	public virtual void Fill(CardContainerBase data, bool inBuild = false, Material material = null)
	{
		// Drops the subscriptions from a previous Fill or BindUpgrade so the view stops reacting
		// to the old card.
		connections.DisconnectAll();

		// Only the first non-null material is kept; later calls cannot replace it.
		if(cachedMaterial == null)
		cachedMaterial = material;
		
		progress.gameObject.SetActiveFast(data.unlocked);
		levelImage.gameObject.SetActiveFast(data.unlocked);

		// A locked card gets no listeners and no cardInfo: a full bar, the same card_bar sprite
		// for fill and background, an empty level label and a hidden arrow.
		if (!data.unlocked)
		{
			cardInfo = null;
			progressFill.fillAmount = 1;
			connections.DisconnectAll();
			level.text = string.Empty;

			connections.add = progressFill.SetSprite(TagEnum.ability_card, $"card_bar_{data.color.ToString().ToLower()}");

			connections.add = progressFillBg.SetSprite(TagEnum.ability_card, $"card_bar_{data.color.ToString().ToLower()}");

			arrowReady.gameObject.SetActiveFast(false);
			return;
		}
		
		// BindUpgrade reads ArrowAnimator with GetComponent, so the component must exist before
		// BindUpgrade runs.
		arrowReady.gameObject.GetOrAddComponent<ArrowAnimator>();

		cardInfo = data;
		// For example, id Sword with inBuild true gives Sword_Card_Build, so the same card gets
		// separate tutorial ids inside and outside a build.
		tutorialId = data.id + "_Card" + (inBuild ? "_Build" : string.Empty);

		connections.add = longtap.Listen(() => longTapStream.Send());

		if (equipButton != null)
		{
			connections.add = equipButton.ClickStream("TapButton").Listen(() => equipStream.Send());
		}

		// Sprite names use the lowercase color name: a color named Red gives card_bar_red for the
		// fill and red_line for the background.
		connections.add = progressFill.SetSprite(TagEnum.ability_card, $"card_bar_{data.color.ToString().ToLower()}");
		connections.add = progressFillBg.SetSprite(TagEnum.ability_card, $"{data.color.ToString().ToLower()}_line");

		// Any click clears the new marker and reports the card id, whether or not the card was
		// new.
		connections.add = button.ClickStream(string.Empty).Listen(() =>
		{
			data.state.isNew.value = false;
			new ClickNewCardMessage() {cardId = data.state.id}.Send();
		});

		// Only boss node cards get endJump, a point 50 units above the arrow's local position.
		if (data.type == CardType.BossNode)
		{
			var itemPos = arrowReady.transform.localPosition;
			endJump = new Vector3(itemPos.x, itemPos.y + 50, itemPos.z);
		}
	}

	/// <summary>
	/// Merges five reactive values into one: cost, owned amount, owned and required duplicates, and
	/// level. The owned amount is keyed by the resource type name joined directly to the color.
	/// Call this after Fill on an unlocked card.
	/// </summary>
	protected void BindUpgrade(CardState info)
	{
		var currentArrow = 	info.resourceNeededToUpgrade.SelectMany(need => GameController.instance.primalBody.upgradeResources[info.carrier.resType.ToString() + info.carrier.color],
			(need, have) => new {need, have})
			.SelectMany(a => info.duplicates, (a, dupl) => new {a, dupl})
			.SelectMany(a => info.duplicatesNeededToUpgrade, (a, duplNeed) => new {a, duplNeed})
			.SelectMany(a => info.level, (a, lvl) => new
			{
				can = a.a.a.have >= a.a.a.need.count &&
				         (a.a.dupl >= a.duplNeed),
				a.a.a.need,
				a.a.a.have,
				haveDuplicate = (a.a.dupl >= a.duplNeed),
				maxLevel = (lvl >= GameData.instance.battleDesign.PlayerLevelMax),
			});
		ArrowAnimator animator = arrowReady.GetComponent<ArrowAnimator>();
		// The arrow shows when there are enough duplicates and the level is below max, and it
		// animates only when there are also enough resources. For example, 3 of 2 duplicates and
		// 40 of 50 resources give a visible but still arrow.
		connections.add = currentArrow.Bind((val) =>
		{
			arrowReady.SetActiveSafe(!val.maxLevel && val.haveDuplicate);
			animator.play = val.can && !val.maxLevel;
		});
	}

	/// <summary>
	/// Releases subscriptions so a destroyed view stops receiving stream events.
	/// </summary>
	private void OnDestroy()
	{
		connections.DisconnectAll();
	}
}
