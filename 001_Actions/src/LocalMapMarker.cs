/*
 * Sets up one map node's visuals from a MarkerState. Fill stores the state and drops old
 * subscriptions held in collector. It then picks the monster, frame, chest and card-reward sprites
 * and applies the lock, unlock or complete look. Each of those looks sets button interactivity and
 * toggles grey on the greyable material. The unlock look may add a bonus countdown, kept in
 * collector so that Fill, Reload and OnDestroy cut it. OnEnable replays the animator trigger for
 * the stored progress, so state must have been filled first.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LocalMapMarker : InstantiatableInPool
{
	public string id;
	public Button button;
    public Image stateImage;
    public Image monsterImage;
    public Image lockedImage;
    public Image completeIcon;
	public Image chestImage;
    public Image bonusResourceIcon;
    public Image[] cardsReward;

    public MarkerState state;
    public Animator animator;
    public GameObject bonusTimerContent;
    public Text bonusTimerText;

	/// <summary>
	/// Holds subscriptions made while filling; it is disconnected before each refill and on
	/// destroy, so old bindings stop updating this view.
	/// </summary>
	public ConnectionCollector collector = new ConnectionCollector();
    /// <summary>
    /// Awake makes one material copy per marker, so toggling isGrey here leaves other markers
    /// alone; only images of unbeaten markers are given it.
    /// </summary>
    public Material cachedMaterial = null;
	
	public void Awake()
    {
        if (cachedMaterial == null)
        {
            cachedMaterial = Instantiate(Resources.Load("Images/FX/Materials/UIGreyable")) as Material;
        }
	}
    
    public virtual void Fill(MarkerState marker)
    {
        // Beaten markers skip this, so SetGray has no effect on their images unless they already
        // use this material.
        if (!marker.beaten)
        {
            monsterImage.material = cachedMaterial;
            stateImage.material = cachedMaterial;
            chestImage.material = cachedMaterial;
            completeIcon.material = cachedMaterial;
            foreach (var image in cardsReward)
            {
                image.material = cachedMaterial;
            }
        }

        collector.DisconnectAll();

		state = marker;
        id = marker.id;

        SetSprites(marker);
        // Clears triggers left from a previous fill, so only the one set below fires.
        animator.ResetTrigger("lock");
        animator.ResetTrigger("idle");
        animator.ResetTrigger("complete");
        transform.localScale = new Vector3(1.2f, 1.2f, 1.2f); 

		if (marker.unlocked.value)
		{
			switch (state.progress.value)
			{
			    case MarkerProgress.Lock:
				    FillLock();
				    break;
			    case MarkerProgress.Unlock:
				    // The tutorial node plays the complete animation even while only unlocked.
				    FillUnlock(state.id == "TutorNode2");
				    break;
			    case MarkerProgress.Complete:
				    FillComplete();
				    break;
			    default:
				    throw new ArgumentOutOfRangeException("state", marker.progress.value, null);
			}
		}
		else
		{
			// A node that is not yet unlocked is drawn one step behind its progress: Unlock looks
			// locked, Complete looks unlocked, and Lock only gets its sprites.
			if (marker.progress.value == MarkerProgress.Unlock)
			{
				FillLock();
			}
            if (marker.progress.value == MarkerProgress.Complete)
            {
                FillUnlock();
            }
		}
	}
    
	public void FillLock()
	{
        if (animator != null)
        {
            animator.SetTrigger("lock");
        }
        ReactiveUI.SetActiveFast(lockedImage.gameObject, true);
        ReactiveUI.SetActiveFast(completeIcon.gameObject, false);
        bonusTimerContent.SetActive(false);
		button.interactable = false;
        SetGray(true);
	}

	public void FillUnlock(bool firstNode = false)
	{
        if (animator != null)
        {
            animator.SetTrigger(firstNode ? "complete" : "idle");
        }
        ReactiveUI.SetActiveFast(lockedImage.gameObject, false);
        ReactiveUI.SetActiveFast(completeIcon.gameObject, false);
		button.interactable = true;

        bonusTimerContent.SetActive(state.HasBonusMultiplier());
        if (state.HasBonusMultiplier())
        {
            bonusTimerContent.GetComponent<Animator>().SetTrigger(primalBody.tutorialCustomTrigger.bonusTimerTutorial.value ? "appear" : "hide");
            // A separate collector lets the countdown disconnect itself when the bonus ends, while
            // it stays registered in collector for refills.
            ConnectionCollector timerCollect = new ConnectionCollector();
            bonusResourceIcon.SetSprite(TagEnum.resource, state.GetDesc().collor + "_res0");
            timerCollect.add = primalBody.nowIgnoreCutscene.Bind((val) => {
                if (state.HasBonusMultiplier())
                {
                    // Remaining time is the bonus end minus the current time pushed by the
                    // binding.
                    bonusTimerText.text = Utils.FormatDateTimeSimple(state.bonusDateTime.value - val);
                }
                else
                {
                    bonusTimerContent.GetComponent<Animator>().SetTrigger("end");
                    timerCollect.DisconnectAll();
                }
            });
            collector.add = timerCollect;
        }

        SetGray(false);
	}

	public void FillComplete()
	{
        if (animator != null)
        {
            animator.SetTrigger("complete");
        }
        ReactiveUI.SetActiveFast(lockedImage.gameObject, false);
        // The complete icon is hidden when the chest was lost.
        ReactiveUI.SetActiveFast(completeIcon.gameObject, !state.hasLostChest);
		button.interactable = true;
        bonusTimerContent.SetActive(false);
        SetGray(false);
	}

    private void SetSprites(MarkerState marker)
    {
        collector.add = monsterImage.SetSprite(TagEnum.monster_icons, marker.info.Icon);
        monsterImage.SetNativeSize();

        switch (marker.info.type)
        {
            case MarkerType.Normal:
                stateImage.SetSprite(TagEnum.monster_icons, "Node__circle_red");
                break;
            case MarkerType.Champion:
                stateImage.SetSprite(TagEnum.monster_icons, "Node__circle_silver");
                break;
            case MarkerType.Boss:
                stateImage.SetSprite(TagEnum.monster_icons, "Node__circle_boss");
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        stateImage.SetNativeSize();
        
		var chest = marker.info.chest;
		// && binds tighter than ||, so a lost chest always shows; otherwise only unfinished
		// non-Normal nodes that have a chest show it.
		var chestSetActive = chest != null 
			&& marker.info.type != MarkerType.Normal 
			&& marker.progress.value != MarkerProgress.Complete
		    || marker.hasLostChest;
        // Normal nodes show card icons instead of a chest, only while unfinished and when icons
        // exist.
        var cardRewardsActive = chest != null
            && marker.info.type == MarkerType.Normal
            && marker.info.cardsRewardIcon.Count > 0
            && marker.progress.value != MarkerProgress.Complete;

		ReactiveUI.SetActiveSafe(chestImage, chestSetActive || cardRewardsActive || marker.hasLostChest);

        // Reward ids the player does not already have among available cards.
        var pCards = marker.info.cardsRewardIcon.Where(id => primalBody.availableCards.All(c => c.id != id)).ToList();
		if (chestSetActive)
        {
            var collectedChest = primalBody.gameData.chests.FirstOrDefault(val => val.id == chest.id);

            chestImage.enabled = true;
            chestImage.SetSprite(TagEnum.chest_ui, collectedChest.icon + "_map");

            // One card sits centred; otherwise the first is tilted 7 degrees at x -56, e.g. two
            // cards give (-56, -85).
            cardsReward[0].transform.localPosition = new Vector3(pCards.Count == 1 ? 0 : -56, -85, 0);
            cardsReward[0].transform.localRotation = Quaternion.Euler(0, 0, pCards.Count == 1 ? 0 : 7);
        } 
        else if (cardRewardsActive)
        {
            chestImage.enabled = false;
            cardsReward[0].transform.localPosition = new Vector3(pCards.Count == 1 ? 0 : -56, 0, 0);
            cardsReward[0].transform.localRotation = Quaternion.Euler(0, 0, pCards.Count == 1 ? 0 : 7);

            // The second card mirrors the first at x 56; only this branch moves it.
            if (pCards.Count > 1)
            {
                cardsReward[1].transform.localPosition = new Vector3(56, 0, 0);
            }
        }

        if (chestSetActive || cardRewardsActive)
		{
            // Completed nodes, such as one showing a lost chest, show no cards.
            int cardsCount = (marker.progress.value != MarkerProgress.Complete) ? pCards.Count : 0;

            for (int i = 0; i < cardsReward.Length; i++)
            {
                ReactiveUI.SetActiveSafe(cardsReward[i], cardsCount > i);
                if(cardsCount <= i) continue;
                // Looks among locked cards first, then available ones.
                var card = Utils.GetElementById<CardContainerBase>(primalBody.lockedCards, pCards[i])
                                ?? Utils.GetElementById<CardContainerBase>(primalBody.availableCards, pCards[i]);
                cardsReward[i].SetSprite(card.type == CardType.Leader ? TagEnum.player_icons : TagEnum.monster_icons, card.iconName);
            }
		}
    }

    private void OnEnable()
    {
        if (animator == null) return;
        animator.ResetTrigger("lock");
        animator.ResetTrigger("idle");
        animator.ResetTrigger("complete");
        // Reapplies the trigger for the stored progress on re-enable, with the same tutorial-node
        // exception as Fill.
        switch (state.progress.value)
        {
            case MarkerProgress.Lock:
                animator.SetTrigger("lock");
                break;
            case MarkerProgress.Unlock:
                animator.SetTrigger(state.id != "TutorNode2" ? "idle" : "complete");
                break;
            case MarkerProgress.Complete:
                animator.SetTrigger("complete");
                break;
        }
    }

    private void SetGray(bool gray)
    {
        // Drives the greyable shader property: 1 greys, 0 restores.
        cachedMaterial.SetFloat("isGrey", gray ? 1 : 0);
    }

    public void Reload()
    {
        collector.DisconnectAll();
        // Rebuilds all visuals and subscriptions from the stored state.
        Fill(state);
    }

    private void OnDestroy()
    {
        collector.DisconnectAll();
    }
}
