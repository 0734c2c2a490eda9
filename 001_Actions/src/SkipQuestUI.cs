using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Row for a quest still waiting to unlock, skipped by paying.
/// </summary>
public class SkipQuestUI : TutorialTarget
{
	public Text title;
	public Text time;
	public Text cost;
	public Button skipWaitButton;
    public Animator animator;
	
	/// <summary>
	/// Mirrors QuestUI.SkipQuest: input is blocked during the 0.5 s disappear animation, then the
	/// paid skip is tried.
	/// </summary>
	private IEnumerator SkipForDonate(string questId)
    {
        MainMenu.inst.dimNode.blocksRaycasts = true;
        SoundManager.PlaySoundUI("QuestSwitch");
        animator.SetTrigger("disappear");
        yield return new WaitForSeconds(0.5f);
        primalBody.questController.TrySkipForDonate(questId);
        MainMenu.inst.dimNode.blocksRaycasts = false;
    }

    public void OnDisable()
    {
        connections.DisconnectAll();
    }
}
