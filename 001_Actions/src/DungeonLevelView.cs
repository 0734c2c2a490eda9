/*
 * Drives a level slot card for an event slot that is either ready to fight or reloading, and also
 * greys a set of images and toggles a set of objects. Fill drops earlier subscriptions, binds the
 * reload flag, a clock cell and the start button, and picks the starting look. Activate runs as a
 * coroutine through the menu producer and plays animator triggers between an active face and a
 * timer face; ActivateComponent applies the final grey level, object visibility and animator
 * state. All images in components share this view's material copy, so one isGrey value greys them
 * together.
 */
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class DungeonLevelView : LevelSlotView
{
    public Image[] components;
    public GameObject[] componentOnOff;

    public Text timerActiveText;

    public Image arialICon;

    void Awake()
    {
        // Copying the material keeps the grey setting local to this card and its component images.
        cachedMaterial = Instantiate(Resources.Load("Images/FX/Materials/UIGreyable")) as Material;
        base.Awake();

        arialICon.material = cachedMaterial;
        foreach (var component in components)
        {
            component.material = cachedMaterial;
        }
    }

    public override void Fill(LevelSlot slot)
    {
        collector.DisconnectAll();
        SlotData = slot;
        var data = SlotData as DungeonSlot;
        // A slot counts as new only when it has an old position and its isNew flag is set;
        // stopAnimator then makes every Activate call return at once.
        isNew = (data.oldPosition != null && data.isNew.value);
        stopAnimator = isNew;

        var tutorialVal = primalBody.tutorialCustomTrigger.randomExploreTutorial.value;
        // With the tutorial flag set the card jumps to its idle face, otherwise both animators are
        // hidden.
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

        // On each clock value, a reloading slot shows time left until reloadDate and the skip
        // cost; a ready slot shows time left until activeDate.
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

    public override IEnumerator Activate(bool appear, float timerDelay, bool forceIdle, bool activeOnly = false)
    {
        if (stopAnimator)
        {
            yield break;
        }

        ResetAlltrigger();

        // When appearing, components and the animator are switched on before the idle trigger;
        // when going to the timer face they are switched off only after it.
        if (forceIdle)
        {
            if (appear)
            {
                ActivateComponent(appear);
            }

            SetTimerTrigger(appear ? "idleActive" : "idleTimer");

            if (!appear)
            {
                ActivateComponent(appear);
            }

            yield break;
        }

        // ActivateComponent(false) may have disabled the animator earlier, so it is turned back on
        // before the appear trigger.
        animator.enabled = true;
        if (!activeOnly)
        {
            SetTimerTrigger(appear ? "hideTimer" : "hideActive");
            yield return new BattleWait(1);
        }

        SetTrigger("appear");
        yield return new BattleWait(timerDelay);
        SetTimerTrigger(appear ? "appearActive" : "appearTimer");
        // Components change only after the incoming face has had one more wait, so a reloading
        // card ends grey with its objects hidden and its animator off.
        yield return new BattleWait(1);
        ActivateComponent(appear);
    }

    public void ActivateComponent(bool active)
    {
        // active gives isGrey 0 (full colour); inactive gives 1.
        cachedMaterial.SetFloat("isGrey", active ? 0  : 1);

        foreach (var comp in componentOnOff)
        {
            comp.SetActiveSafe(active);
        }

        animator.enabled = active;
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
