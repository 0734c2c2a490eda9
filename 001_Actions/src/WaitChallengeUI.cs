/*
 * Shows a quest cooldown panel with a live countdown and skip cost. Its skip button asks for
 * confirmation before paying to skip.
 */
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class WaitChallengeUI : AbstractGameObject
{
	public Text questName;
	public Text time;
	public Text title;
	public Text cost;
	public Button skip;
	public Animator animator;
	public void Fill(QuestTimer quest)
	{
		// Earlier bindings are dropped first, so refilling the panel does not stack listeners.
		connections.DisconnectAll();

		Localization.Localize(questName, "quest.cooldown.header", LocalizationDataType.ui);
		Localization.Localize(title, "quest.cooldown.skipnow", LocalizationDataType.ui);
		// wasShown lives on the timer, so the appear animation plays only the first time it is
		// displayed.
		animator.SetTrigger(quest.wasShown ? "idle" : "appear");
		quest.wasShown = true;
		connections.add = quest.skipTimeRemaining.Bind(val =>
		{
			if (val > 0)
			{
				var time = System.TimeSpan.FromSeconds(val);
				
				// Parts are not zero-padded, so 3725 seconds shows as 1 : 2 : 5. Values of zero or
				// below leave the last text in place.
				this.time.text = $"{ (int)time.TotalHours} : {time.Minutes} : {time.Seconds}";
				cost.text = quest.GetSkipCostByTime().ToString();
			}
		});

		connections.add = skip.BindClick(() =>
		{
			System.Action confirm = () =>
			   {
				   if (primalBody.questController.CanSkipForDonate(quest.id))
				   {
					   // The panel plays disappear and waits half a second before the skip is
					   // requested.
					   StartCoroutine(SkipForDonate(quest.id));
				   }
				   else
				   {
					   PopupController.CloseAll();
					   PopupController.Show<Acorn>(PopupType.NotEnoughCrystals, new Acorn(0));
				   }
			   };
			System.Action none = () =>
			{
				Logger.Say("No Action");
			};
			
			var title = Localization.GetLocale("quest.speedUp.header",LocalizationDataType.ui);
			// The cost shown is computed at click time from the remaining time.
			var description = string.Format(Localization.GetLocale("quest.speedUp.description",LocalizationDataType.ui), quest.GetSkipCostByTime());
			PopupController.Show<ConfirmData>(PopupType.Confirm, new ConfirmData(title, description, confirm, none), false);
			
		});
	}

	IEnumerator SkipForDonate(string questId)
	{
		animator.SetTrigger("disappear");
		yield return new WaitForSeconds(0.5f);
		primalBody.questController.TrySkipForDonate(questId);
	}

	public void OnDisable()
	{
		connections.DisconnectAll();
	}
}
