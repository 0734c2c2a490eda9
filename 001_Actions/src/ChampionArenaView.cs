/*
 * Drives a level slot card for an event slot that is either ready to fight or reloading. Fill
 * drops earlier subscriptions, binds the slot's reload flag, a clock cell and the start button,
 * and picks the starting look. Activate is run as a coroutine through the menu producer and plays
 * animator triggers that swap between an active face and a reload timer face. The grey look comes
 * from this view's own material copy, whose isGrey float Activate sets.
 */
using DG.Tweening;
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ChampionArenaView : LevelSlotView
{
    public Text timerActiveText;

    public Image arialICon;

    void Awake()
    {
        // Copying the material lets this card grey itself without greying other images that use
        // the same asset.
        cachedMaterial = Instantiate(Resources.Load("Images/FX/Materials/UIGreyable")) as Material;
        base.Awake();

        arialICon.material = cachedMaterial;
    }

    public override void Fill(LevelSlot slot)
    {
        collector.DisconnectAll();
        SlotData = slot;
        var data = SlotData as ChampionArenaSlot;
        // A slot counts as new only when it has an old position and its isNew flag is set;
        // stopAnimator then makes every Activate call return at once.
        isNew = (data.oldPosition != null && data.isNew.value);
        stopAnimator = isNew;

        var tutorialVal = primalBody.tutorialCustomTrigger.randomExploreTutorial.value;
        // With the tutorial flag set, the card jumps straight to its idle face: active when not
        // reloading or when new, timer otherwise; without it both animators are hidden.
        if (tutorialVal)
        {
            gameController.menuProducer.Execute(Activate(!data.isReloading.value || isNew, 0f, true), null);
        }
        else
        {
            SetTrigger("hide");
            SetTimerTrigger("hideIdle");
        }

        // A change of the reload flag replays the full transition with a one second timer delay.
        collector.add = data.isReloading.ListenUpdates((val) => {
            gameController.menuProducer.Execute(Activate(!val, 1f, false), null);
        });

        // On each clock value, a reloading slot shows the time left until reloadDate and the
        // current skip cost; a ready slot shows the time left until activeDate.
        collector.add = primalBody.nowIgnoreCutscene.Bind(val =>
        {
            if (data.isReloading.value)
            {
                timerText.text = (data.reloadDate.value - val).FormatDateTime();
                costText.text = data.GetSkipCostByTime().ToString();
            }
            else
            {
                timerActiveText.text = (data.activeDate.value - val).FormatDateTime();
            }
        });

        // Ready slots open the fight preview with the slot as data; reloading slots open the skip
        // popup instead.
        collector.add = startLevel.ClickStream("TapButton").Listen(() =>
        {
            if (!data.isReloading.value)
            {
                PopupController.Show(PopupType.EventFightPreview, data as EventSlot);
            }
            else
            {
                PopupController.Show(PopupType.SkipRandomMarker, slot);
            }
        });
    }

    /// <summary>
    /// Unless forced to idle, this hides the outgoing face (hideTimer when becoming active), waits
    /// 1, sets the grey level, plays appear, waits timerDelay, then shows the incoming face.
    /// </summary>
    public override IEnumerator Activate(bool appear, float timerDelay, bool forceIdle, bool activeOnly = false)
    {
        if (stopAnimator)
        {
            yield break;
        }

        // Clearing pending triggers keeps a trigger from an interrupted earlier run from firing
        // after this one.
        ResetAlltrigger();

        if (forceIdle)
        {
            SetTimerTrigger(appear ? "idleActive" : "idleTimer");
            // isGrey is 1 for the timer face and 0 for the active face.
            cachedMaterial.SetFloat("isGrey", !appear ? 1 : 0);
            yield break;
        }

        if (!activeOnly)
        {
            SetTimerTrigger(appear ? "hideTimer" : "hideActive");
            yield return new BattleWait(1);
        }

        cachedMaterial.SetFloat("isGrey", !appear ? 1 : 0);

        SetTrigger("appear");
        yield return new BattleWait(timerDelay);
        SetTimerTrigger(appear ? "appearActive" : "appearTimer");
    }

    /// <summary>
    /// Resets the named triggers on both animators so a new transition starts from a clean set.
    /// </summary>
    public void ResetAlltrigger()
    {
        animator.ResetTrigger("appear");
        animator.ResetTrigger("timer");
        animator.ResetTrigger("hide");

        timerAnimator.ResetTrigger("idleActive");
        timerAnimator.ResetTrigger("idleTimer");
        timerAnimator.ResetTrigger("hideTimer");
        timerAnimator.ResetTrigger("hideActive");
        timerAnimator.ResetTrigger("appearActive");
        timerAnimator.ResetTrigger("appearTimer");
    }
}
