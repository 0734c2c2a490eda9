/*
 * Holds the player's active quests and the timers of skipped quests, serialized as members 0 and
 * 1, and generates quests from game data. InitQuests seeds both kinds once from design data.
 * Spread makes any count change in either collection run Refill, which tops active quests up to
 * the current chapter's targets after subtracting pending timers of the same type. Basic quests
 * are drawn from a filtered catalogue by a weighted type roll, while super quests are built from a
 * counter subquest. Skipping sends a message, records a timer and puts the quest to sleep. The
 * timer can then be finished early by paying acorns.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using System;
using Newtonsoft.Json;
using MsgPack.Serialization;

[System.Serializable]
public class QuestController : Organism<PrimalBody, PrimalBody>
{
	[JsonIgnore]
	private IEnumerable<string> excludedIds
	{
		// Ids of all current quests together with their listed opposites. Catalogue entries in
		// this set are never offered again.
		get { return quests.SelectMany(quest => quest.id.Concat(quest.questOpposites)); }
	}
	
	[JsonIgnore]
	public ICell<bool> currentlySkipping
	{
		get
		{
			// A derived cell that is true while any pending timer has cancelledQuest set. It is
			// re-evaluated whenever the pending collection changes.
			return pendingQuests.asCell.Select(timers => timers.Any(v => v.cancelledQuest));
		}
	}
	
	[MessagePackMember(0)]
	public BioCollection<Quest> quests = new BioCollection<Quest>();

	[MessagePackMember(1)]
	public BioCollection<QuestTimer> pendingQuests = new BioCollection<QuestTimer>();

	public bool questInitialized = false;
	
	public SubQuest GenerateSubQuest(QuestInternalType type, IEnumerable<string> extraExludes = null)
	{
		SubQuest result = null;

		// The catalogue is filtered once into a list here, so the retry loop below only draws from
		// fixed candidates.
		var candidates = GameData.instance.quests

			// unlocked, not tutorial
			.Where(q => !q.id.Contains("Tutor") && q.unlockCondition.CheckCondition(root))

			// no dublicate ids
			.Where(q => !excludedIds.Contains(q.id) && (extraExludes == null ||!extraExludes.Contains(q.id)))

			// not have opposites
			.Where(q => !quests.Any(existingQuest => q.questOpposite.Contains(existingQuest.subquests[0].id)))

			.Where(q => q.questInternalType == type)
			.ToList();

		// LevelUp can never be rolled.
		var typeWeights = GameData.bd.questTypeWeights.Where(q => q.Key != "LevelUp");

		// No type that can be rolled has a candidate left: the loop below would never end.
		if (!typeWeights.Any(t => t.Value > 0 && candidates.Any(c => c.internalType == t.Key)))
			return null;

		// Each pass rolls a type by weight and draws a random candidate of that type. The loop
		// repeats until a draw gives a non-null result.
		while (result == null)
		{

			var rolledType = Utils.WeightedRandomElement(typeWeights, pair => pair.Value, root.random).Key;

			result = Utils.RandomElement
			(
				// correct type
				candidates.Where(q => q.internalType == rolledType),
				
				root.random
			);
		}
		
		return result;
	}
	
	public Quest GenerateBasicQuest(string id = null)
	{
		// Without an id, internal type 0 or 1 is picked by coin flip and null is passed on when
		// nothing fits. With an id, the catalogue entry is used directly.
		var subquest = id == null ? GenerateSubQuest((QuestInternalType)(root.random.Bool() ? 0 : 1)) : GameData.instance.quests.FirstOrDefault(q => q.id == id);
		if (id == null && subquest == null)
			return null;
		var result = new Quest();
		
		// The quest gets a clone, not the catalogue entry itself.
		result.AddSubQuest(Utils.Clone(subquest));
		
		result.name = subquest.name;
		
		Logger.Say("Generated basic quest {0}", result.name);
		
		return result;
	}
	
	public Quest GenerateSuperQuest(IEnumerable<string> ids = null)
	{
		var result = new Quest();
		result.questType = QuestType.Super;
		
		// Every super quest holds a single QuestCounter subquest whose count comes from design
		// data.
		result.AddSubQuest(new QuestCounter { questCount = GameData.bd.superQuestSubquestCount });
		
		result.name = "Super Quest";
		
		return result;
	}
	
	public override void Spread()
	{
		base.Spread();
		
		(quests.ObserveCountChanged().MergeWith(pendingQuests.ObserveCountChanged())).Listen(() => Refill()).AddTo(this);

		// Called once directly, so the lists are topped up at start without waiting for a change.
		Refill();
		
		// ugly hack, for those quests, which should be completed at start 
		
		quests.SelectMany(val => val.subquests).ForEach
		(
			val =>
			{
				if (GameData.instance.battleDesign.hardFinishQuestIds.Contains(val.id))
					val.state.value = QuestProgress.Complete;
			}
		);
	}

	public void InitQuests()
	{
		// Runs once per instance. Refill also does nothing until this flag is set.
		if (questInitialized)
			return;
		
		questInitialized = true;
		
		var designData = GameData.instance.battleDesign;
		
		// Index 0 lists the ids of the initial basic quests, and index 1 is handed to
		// GenerateSuperQuest.
		foreach (var questId in designData.questInitial[0])
		{
			quests.Add(GenerateBasicQuest(questId));
		}
		
		quests.Add(GenerateSuperQuest(designData.questInitial[1]));
	}
	
	public void Refill()
	{
		root.logger.Log("Refilling quests triggered  " + questInitialized + " " + root.tutorialCustomTrigger.questTutorial);

		if (!questInitialized)
			return;
		
		var designData = GameData.instance.battleDesign;
		
		
		if (root.tutorialCustomTrigger.questTutorial)
		{
			root.logger.Log("Generating quests");
			// The target is the chapter's entry, clamped to the last one. With counts [2,3] and
			// chapter 5, the index is min(5,1)=1, so the target is 3. If one simple quest is
			// pending as a timer, active simple quests are filled to 2.
			while (quests.Count(q => q.questType == QuestType.Simple) < designData.questCountSimple[Math.Min(carrier.currentChapter.value, designData.questCountSimple.Count - 1)] - pendingQuests.Count(q => q.questType == QuestType.Simple))
			{
				var quest = GenerateBasicQuest();
				// Stops when generation finds no candidate, so the loop ends even when the target
				// cannot be reached.
				if (quest == null)
					break;
				quests.Add(quest);
			}
			
			// No null check here, because GenerateSuperQuest always returns a quest.
			while (quests.Count(q => q.questType == QuestType.Super) < designData.questCountAdvanced[Math.Min(carrier.currentChapter.value, designData.questCountAdvanced.Count - 1)] - pendingQuests.Count(q => q.questType == QuestType.Super))
				quests.Add(GenerateSuperQuest());
		}
	}
	
	public void FreeSkipQuest(string id)
	{
		// First throws when no quest has this id.
		var quest = quests.First(val => val._id == id);
		
		if (quest.state.value == QuestProgress.Complete)
			return;
		
		new SkipQuestFreeMessage()
		{
			questId = id
		}.Send();
		
		// A questType of 0 as int uses the simple cancel time, and any other value uses the
		// advanced one.
		var newTimer = new QuestTimer(id, quest.questType, (int)quest.questType == 0 ? GameData.instance.battleDesign.questCancelTimeSimple : GameData.instance.battleDesign.questCancelTimeAdvanced, true);

		// The start time is stored in seconds since 1970, taken from root's clock.
		newTimer.skipStartTime = Utils.TotalSecondsSince1970(root.GetNow());

		pendingQuests.Add(newTimer);
			
		quest.ToSleep();
	}
	
	public bool CanSkipForDonate(string id)
	{
		var timer = pendingQuests.First(quest => quest.id == id);

		// Compares the timer's current skip cost with the acorn balance.
		return carrier.acorn.value >= timer.GetSkipCostByTime();
	}
	
	public bool TrySkipForDonate(string id)
	{
		var timer = pendingQuests.First(quest => quest.id == id);

		if (!CanSkipForDonate(id))
			return false;

		// The timer is updated before pricing, so the amount charged can differ from the one
		// CanSkipForDonate just checked.
		timer.UpdateSkipTimer();

		var acorn = new Acorn(timer.GetSkipCostByTime());

		acorn.Pay(carrier);
		
		AnalyticsUtils.Crystals(id, CrystalActionType.speed_up, acorn.count, "task", string.Empty, string.Empty, ComeType.decome);

		timer.Finish();
		
		new SkipQuestDonateMessage()
		{
			questId = id
		}.Send();
		
		return true;
	}
	
	public void FinishQuest(string id)
	{
		// A reward needs a free chest slot. If all slots are taken the call returns without reward
		// or message, the same rule ChallengeUI checks before calling.
		if (root.chestSlotStatus.All(val => val.status.value != ChestSlotStatus.Empty))
			return;
		
		var quest = quests.FirstOrDefault(val => val._id == id);

		// Unknown ids and quests that are not alive are ignored.
		if (quest == null || !quest.isAlive)
			return;
		
		quest.ApplyReward(root);

		new FinishQuest()
		{
			questId = id
		}.Send();
		

	}
}
