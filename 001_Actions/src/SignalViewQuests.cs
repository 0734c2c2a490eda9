/*
 * Shows one badge for the whole quest list. It picks the highest-ranked display state among all
 * quests, then shows the count of completed quests in green, the count of new quests in red, or
 * hides the badge. Setup rebinds whenever the body changes. It subscribes to each quest's progress
 * and new-flag, to quests added later, and to changes in the quest count. currentDisplayedState is
 * shared by the full recount in UpdateInfo and by single-quest updates, and it keeps a higher
 * state on screen while any quest still qualifies for it.
 */
using UnityEngine;
using System;
using System.Linq;

public class SignalViewQuests : SignalView {
	/// <summary>
	/// Declaration order is the ranking used by the &lt; and &gt; comparisons: Complete outranks
	/// New, and New outranks InProcess.
	/// </summary>
	private enum QuestDisplayState
	{
		InProcess,
		New,
		Complete
	}

	// Код немного кривой, т.к. не всё состояние задач обновляются в реактивном стиле.
	// Будто это могут быть только изменения в списке задач.

	public override void Setup () {
		GameController.instance.reactiveBody.Bind (body => {
			// Drops the listeners of the previous body before subscribing to the new one, so
			// quests of an old body no longer drive the badge.
			connections.DisconnectAll();
			body.questController.quests.ForEach(q => {
				connections.add = q.state.ListenUpdates(st => QuestStateChanged(st, body));
				connections.add = q.isNew.ListenUpdates(st => UpdateInfo(body));
			});
			UpdateInfo(body);
			// Quests added later get listeners too, kept in connections so DisconnectAll drops them.
			connections.add = body.questController.quests.ObserveAdd ().Listen (q => {
				connections.add = q.Value.state.ListenUpdates(st => QuestStateChanged(st, body));
				connections.add = q.Value.isNew.ListenUpdates(st => UpdateInfo(body));
			});
			// Any change in the number of quests also triggers a full recount.
			connections.add = body.questController.quests.CountCell().Bind(i => UpdateInfo(body));
		});
	}

	/// <summary>
	/// Recomputes from scratch by starting at InProcess and keeping the largest state seen.
	/// Example: quests in the states InProcess, New and Complete give Complete, so the badge shows
	/// the completed count in green. An empty list hides the badge directly, without touching
	/// currentDisplayedState.
	/// </summary>
	private void UpdateInfo(PrimalBody body)
	{
		var quests = body.questController.quests;
		var priorityDisplayState = QuestDisplayState.InProcess;
		quests.ForEach(q =>
		{
			var questDisplayState = QuestToDisplayState(q);
			if (questDisplayState > priorityDisplayState)
			{
				priorityDisplayState = questDisplayState;
			}
		});
		if (quests.Count > 0)
		{
			QuestDisplayStateChanged(priorityDisplayState, body);
		}
		else
		{
			UpdateSignal(0, Color.white);
		}
	}

	/// <summary>
	/// Reports one quest's progress change, ignoring its new-flag, so it only ever passes Complete
	/// or InProcess on.
	/// </summary>
	private void QuestStateChanged (QuestProgress questState, PrimalBody body)
	{
		QuestDisplayStateChanged(QuestStateToDisplayState(questState), body);
	}

	private QuestDisplayState currentDisplayedState;

	private void QuestDisplayStateChanged (QuestDisplayState displayState, PrimalBody body)
	{
		var quests = body.questController.quests;
		// A lower state cannot replace the one on screen while some quest still qualifies for it.
		// Example: with New shown and two quests still new, an incoming InProcess is dropped.
		if (displayState < currentDisplayedState)
		{
			if (currentDisplayedState == QuestDisplayState.New)
			{
				var cnt = quests.Count(q => q.isNew.value);
				if (cnt > 0)
					return;
			}
			else
		{
			// Only reached when Complete is shown, since no state ranks below InProcess; the shown
			// state stays while any quest is still Complete.
			var cnt = quests.Count(q => q.state.value == DisplayStateToQuestState(currentDisplayedState));
			if (cnt > 0)
				return;
			}
		}
		currentDisplayedState = displayState;
		switch (displayState)
		{
		case QuestDisplayState.Complete:
			UpdateSignal(quests.Count(q => q.state.value == QuestProgress.Complete), Color.green);
			break;
		case QuestDisplayState.InProcess:
			UpdateSignal(0, Color.white);
			break;
		case QuestDisplayState.New:
			UpdateSignal(quests.Count(q => q.isNew.value), Color.red);
			break;
		}
	}

	/// <summary>
	/// A count of zero or less hides the view and leaves the text and color as they were; InProcess
	/// always passes 0, so it always hides the badge.
	/// </summary>
	private void UpdateSignal (int number, Color color)
	{
		var active = number > 0;
		view.SetActiveSafe (active);
		if (!active) return;
		count.text = number.ToString();
		view.color = color;
	}


	private static QuestDisplayState QuestStateToDisplayState(QuestProgress questState)
	{
		return questState == QuestProgress.Complete ? QuestDisplayState.Complete : QuestDisplayState.InProcess;
	}

	private static QuestDisplayState QuestToDisplayState(Quest quest)
	{
		// The new-flag outranks progress: a new quest counts as New even when it is already
		// complete.
		return quest.isNew.value ? QuestDisplayState.New : QuestStateToDisplayState(quest.state.value);
	}

	private static QuestProgress DisplayStateToQuestState(QuestDisplayState displayState)
	{
		return displayState == QuestDisplayState.Complete ? QuestProgress.Complete : QuestProgress.InProcess;
	}
}
