/*
 * Drives one battle card's visuals from an ability container. Fill resets the view and drops
 * earlier subscriptions. It then binds the cost text, the underlevel glow, the highlight and the
 * effect node to reactive cells, so the card keeps updating while those cells change. Use,
 * OnAppear, OnReplace and ResetAllTrigger only move the animator and the scale tween. These
 * connections are dropped again in OnDestroy.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BattleCardView : AbstractGameObject
{
	public Image artwork;

	public Image manaImage;

	public Image fillOverlay;

	public Image glow;

	public Image backSide;

	public Image underLevelGlow;

	public CanvasGroup manaGlow;

	public string id;

	public Image lockCharge;

	public LongTapCatcher tapCatcher;

	public GameObject notEffective;

	public GameObject content;

	public GameObject effectNode;

	public GameObject tutorHand;

	public Animator tutorHandAnimator;

	public Animator wastedCard;

	public Text manaCost;

	public Animator animator;

	public GameObject cursedContent;

	public GameObject hightlightContent;

	public Button button;

	public LongTapCatcher LongTapCatcherButton;

	public Cell<BattleCardState> state = new Cell<BattleCardState>(BattleCardState.Idle);

	[HideInInspector]
	public bool blockClicks;

	private AbilityContainer _abilityContainer;

	public bool used;

	public bool lockAnim;

	public GameObject dragNode;

	public AbilityContainer AbilityContainer
	{
		get
		{
			return _abilityContainer;
		}
	}

	public void AppearDelayed()
	{
		animator.SetTrigger("Idle");
	}

	public void Use()
	{
		button.interactable = false;
		used = true;
		animator.ResetTrigger("Idle");
		animator.ResetTrigger("IdleGlow");
		animator.SetTrigger("Use");
	}

	/// <summary>
	/// Puts the drag node back at its anchor. It then plays an elastic scale tween over 0.5 seconds
	/// that ends at scale 1; ChangeStartValue replaces the start value, and -1 keeps the duration.
	/// </summary>
	public override void OnAppear()
	{
		dragNode.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		RectTransform component = base.gameObject.GetComponent<RectTransform>();
		component.localScale = Vector3.one;
		component.DOScale(1f, 0.5f).SetEase(Ease.InOutElastic, 1.25f).ChangeStartValue(0, -1f);
	}

	public override void OnReplace()
	{
		dragNode.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		RectTransform component = base.gameObject.GetComponent<RectTransform>();
		component.localScale = Vector3.one;
		component.DOScale(1f, 0.5f).SetEase(Ease.InOutElastic, 1.25f).ChangeStartValue(0, -1f);
		// Fires the Idle trigger through AppearDelayed once the 0.5 second tween has had time to
		// finish.
		Invoke("AppearDelayed", 0.5f);
	}

	public void Fill(CardContainerBase data, bool preview = false)
	{
		Fill((ICardInfo)data, preview);
	}

	public void Fill(ICardInfo data, bool preview = false)
	{
		id = data.id;
		artwork.SetSprite(TagEnum.ability_card, data.iconName);
		// When there is no back side or the data is not an AbilityContainer, only the id and
		// artwork change. The earlier bindings stay connected.
		if (backSide == null || !(data is AbilityContainer))
		{
			return;
		}
		artwork.enabled = true;
		glow.MakeUniqueMaterial();
		glow.gameObject.SetActiveFast(false);
		manaCost.SetActiveSafe(true);
		button.interactable = true;
		used = false;
		state.value = BattleCardState.Idle;
		// Drops the previous card's bindings, so a reused view stops following the old ability.
		connections.DisconnectAll();
		_abilityContainer = null;
		_abilityContainer = (AbilityContainer)data;
		// A live ability follows finalCost as it changes. Otherwise the base cost is shown once.
		// Both are cut to an int, so 3.9 shows as "3".
		if (_abilityContainer.isAlive)
		{
			connections.add = data.finalCost().Bind(delegate(float val)
			{
				manaCost.text = ((int)val).ToString();
			});
		}
		else
		{
			manaCost.text = ((int)_abilityContainer.implementation.baseCost).ToString();
		}
		if (!preview)
		{
			manaImage.enabled = true;
			manaCost.enabled = true;
			BaseAbility abil = _abilityContainer.implementation;
			connections.add = ReactiveUI.SetActive(underLevelGlow.gameObject, abil.isUnderleveled);
			connections.add = abil.isUnderleveled.CombineBind(abil.effects.asCell, delegate(bool underLevel, ICollection<AbilityEffect> effects)
			{
				// Any effect that hides identity suppresses the underlevel glow, even when the
				// ability is underleveled.
				underLevelGlow.gameObject.SetActive(underLevel && !effects.ContainsAny((AbilityEffect e) => e.hidesIdentity));
			});
			connections.add = ic.player.mana.CombineBind(abil.manaCost, abil.isEffective, abil.effects.asCell, ic.abilityController.forceUse, delegate(double mana, float cost, Efficiency effective, ICollection<AbilityEffect> effects, TutorialUtils.ForceUseState forceUse)
			{
				// For example, mana 3 against cost 4 gives false, and the highlight stays off.
				bool flag = mana >= (double)cost;
				if (!(hightlightContent == null))
				{
					if (!effects.ContainsAny((AbilityEffect eff) => eff.makesIneffective))
					{
						// All four must hold: the card is effective, it is affordable, no forced
						// use is pending or the forced card is this one, and it is not
						// underleveled.
						hightlightContent.SetActive(effective == Efficiency.effective && flag && (forceUse == null || forceUse.card == abil) && !abil.isUnderleveled.value);
					}
					else
					{
						hightlightContent.SetActive(false);
					}
				}
			});
		}
		// Triggers are set only while the animator object is active.
		if (animator.gameObject.activeSelf)
		{
			animator.ResetTrigger("Use");
			animator.SetTrigger("Idle");
		}
		connections.add = ic.hud.uiVisible.Bind(delegate(bool val)
		{
			if (effectNode != null)
			{
				effectNode.SetActive(val);
			}
		});
	}

	public void ResetAllTrigger()
	{
		animator.ResetTrigger("Use");
		animator.ResetTrigger("Idle");
		animator.ResetTrigger("Preview");
		animator.ResetTrigger("IdleGlow");
		animator.ResetTrigger("Fade");
		animator.ResetTrigger("BrightGlow");
		animator.ResetTrigger("ManaHighlight");
		animator.ResetTrigger("Tear");
		animator.ResetTrigger("Boop");
		animator.ResetTrigger("CardShootMotion");
		animator.ResetTrigger("tear_hide");
		animator.ResetTrigger("BurnCard_hide");
	}

	private void OnDestroy()
	{
		connections.DisconnectAll();
	}
}
