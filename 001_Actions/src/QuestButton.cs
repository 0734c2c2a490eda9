/*
 * Shows the quest button, clickable, only when the tutorial's quest flag is set, otherwise hides
 * it, and plays a tap animation on each click.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestButton : TutorialTarget
{
    public Animator animator;
    public Button button;

    public void Awake()
    {
        animator.SetTrigger(primalBody.tutorialCustomTrigger.questTutorial ? "idle" : "hide");
        button.interactable = primalBody.tutorialCustomTrigger.questTutorial;

        ZergEngineTools.ClickStream(GetComponent<Button>(), "TapButton").Listen(() => animator.SetTrigger("tap"));
    }

    public void SetTrigger(string trigger) => animator.SetTrigger(trigger);

    /// <summary>
    /// Re-applies only the show or hide trigger on each enable; interactable keeps its Awake value.
    /// </summary>
    public void OnEnable()
    {
        animator.SetTrigger(primalBody.tutorialCustomTrigger.questTutorial ? "idle" : "hide");
    }
}
