/*
 * Persisted cooldown for a quest. It stores a start time and a duration in seconds and recomputes
 * the remaining time every second from the current time. It also prices a skip in proportion to
 * the time that remains.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using DG.Tweening;
using MsgPack.Serialization;
using Newtonsoft.Json;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Profiling;

[Serializable]
public class QuestTimer : Organism<QuestController, PrimalBody>
{
	[MessagePackMember(0)]
	public string id;
	[MessagePackMember(1)]
	public double skipStartTime;
	[MessagePackMember(2)]
	public double duration;
	[MessagePackMember(3)]
	public Cell<double> skipTimeRemaining = new Cell<double>(0);
	[MessagePackMember(4)]
	public QuestType questType;
	[MessagePackMember(5)]
	public bool cancelledQuest = true;
	[MessagePackMember(6)]
	public bool wasShown;

	public QuestTimer()
	{
		
	}

	public QuestTimer(string _id, QuestType type, double _duration, bool cancelled)
	{
		id = _id;
		questType = type;
		cancelledQuest = cancelled;
		// Duration arrives in minutes and is stored in seconds, so 30 becomes 1800.
		duration = _duration * 60;
	}

	[JsonIgnore]
	public ICell<bool> active
	{
		// Each read builds a new derived cell that is true while any time remains.
		get { return skipTimeRemaining.Select(val => val > 0); }
	}

	public override void Spread()
	{
		base.Spread();
		UpdateSkipTimer();
		root.Interval(1).Listen(UpdateSkipTimer).AddTo(this);
		var disp = new ConnectionCollector();
		// Once the remaining time is at or below double.Epsilon, one sync carrying the timer id is
		// sent and this listener disconnects itself.
		disp.add = root.nowWithoutBattleTime.Listen(() =>
		{
			if (!(skipTimeRemaining.value <= double.Epsilon))
			{
				return;
			}

			GameController.instance.Sync(new SyncQuestSkipTimer
			{
				skipTimerId = id
			});
			disp.Dispose();
		}).AddTo(this);
	}

	public void Finish()
	{
		skipStartTime = Utils.TotalSecondsSince1970(DateTime.MinValue);
		UpdateSkipTimer();
		DisconnectTails();
		ToSleep();
	}

	public void UpdateSkipTimer()
	{
		skipTimeRemaining.value = Math.Max((skipStartTime + duration) - Utils.TotalSecondsSince1970(root.GetNow()), 0);
	}

	int GetSkipCost()
	{
		return root.gameData.battleDesign.questCancelPrice;
	}

	public int GetSkipCostByTime()
	{
		var time = (double)(TimeSpan.FromSeconds(skipTimeRemaining.value).TotalMinutes/TimeSpan.FromSeconds(duration).TotalMinutes);
		// Cost is the price times remaining over duration, floored. With 900 of 1800 seconds left
		// at price 10, the cost is 5.
		return Utils.Clamp((int) Math.Floor(time * GetSkipCost()), 0, int.MaxValue);
	}
}
