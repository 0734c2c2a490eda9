/*
 * Gives Animator an extension that reads the length of the current clip on layer 0, and a tutorial
 * chest tap target. The chest plays its spawn animation, counts down taps from six, and reports
 * Alive false once they run out; Destroy hides it along with the speech bubble.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class AnimatorExtensions
{
    public static float GetCurrentAnimationClipLength(this Animator animator)
    {
        return animator.GetCurrentAnimatorStateInfo(0).length;
    }
}

public class TutorialChestTappable : ITappable
{
    Animator animator;
    int tapCount = 6;
    
    public TutorialChestTappable(GameObject go)
    {
        this.animator = go.GetComponentInChildren<Animator>();
        Alive = new BoolCell(true);
    }

    public IEnumerator<IProcess> Init(Transform parent)
    {
        animator.gameObject.SetActive(true);
        animator.enabled = true;
        yield return new BattleWaitAnimation(animator, "Base.spawn");
    }

    public Cell<bool> Alive { get; set; }

    public void Tap()
    {
        // The counter stops at 0, but the tap trigger still fires, and Alive turns false from the
        // sixth tap on.
        if (tapCount > 0)
        {
            tapCount--;
        }
        
        animator.SetTrigger("tap");
        Alive.value = tapCount > 0;
    }

    public IEnumerator<IProcess> Destroy()
    {
        animator.gameObject.SetActive(false);
        VisualsManager.instance.HideSpeechBubble();
        yield return null;
    }
}
