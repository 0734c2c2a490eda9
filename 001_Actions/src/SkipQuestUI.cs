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
	/// Shows the wait left and what skipping it costs now, as WaitChallengeUI does; the button
	/// pays for the skip, or opens the crystal popup when the player cannot.
	/// </summary>
	public void Fill(QuestTimer quest)
	{
		connections.DisconnectAll();
		Localization.Localize(title, "quest.cooldown.header", LocalizationDataType.ui);
		connections.add = quest.skipTimeRemaining.Bind(val =>
		{
			var left = System.TimeSpan.FromSeconds(val);
			time.text = string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
			cost.text = quest.GetSkipCostByTime().ToString();
		});
		connections.add = skipWaitButton.BindClick(() =>
		{
			if (primalBody.questController.CanSkipForDonate(quest.id))
				StartCoroutine(SkipForDonate(quest.id));
			else
				PopupController.Show<Acorn>(PopupType.NotEnoughCrystals, new Acorn(0));
		});
	}
	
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
