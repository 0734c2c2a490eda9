/*
 * Tracks a quest made of subquests and pays out its reward. Spread derives the quest's progress,
 * description and state from the subquests' cells, and records the player level when the state
 * turns Complete. It also builds _id and rolls rewards once. RollReward fills chestId and
 * subRewards, and ApplyReward later turns them into a chest plus applied sub-rewards and puts the
 * quest to sleep, so rolling has to happen before applying.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MsgPack.Serialization;
using Newtonsoft.Json;

[Serializable]
public class Quest : Organism<QuestController, PrimalBody>
{
	[JsonIgnore]
	public string name;
	[MessagePackMember(1)] public string _id;
	[MessagePackMember(2)] public string[] id;
	[MessagePackMember(3)] public QuestType questType;
	[MessagePackMember(4)] public Cell<int> progress = new Cell<int>();
	[MessagePackMember(5)] public BioCollection<SubQuest> subquests = new BioCollection<SubQuest>();
	[JsonIgnore]
	public Cell<string> description = new Cell<string>();
	[MessagePackMember(7)] public Cell<QuestProgress> state = new Cell<QuestProgress>(QuestProgress.Started);
	[MessagePackMember(8)] public List<string> questOpposites = new List<string>();
	/// <summary>
	/// Stays -1 until the state cell reports Complete in Spread; ApplyReward uses it as the chest
	/// level.
	/// </summary>
	[MessagePackMember(9)] public int finishedOnLevel = -1;
	[MessagePackMember(10)]
	public Cell<bool> isNew = new Cell<bool>(true);
	/// <summary>
	/// The last state QuestUI drew; QuestUI compares the current state with it to choose between a
	/// transition animation and an idle one.
	/// </summary>
	[MessagePackMember(11)] public QuestProgress lastShowingState;

	public List<RewardBase> subRewards = new List<RewardBase>();
	public string chestId;
	public bool _rollded = false;

	[JsonIgnore]
	public bool skippable
	{
		get { return questType == QuestType.Simple; }
	}

    public override void Setup(IOrganism c, IRoot r)
	{
	    // Rewrites this one subquest id before base.Setup runs, so everything after setup sees
	    // UpgradeBeeHive.
	    foreach (var subquest in subquests)
	    {
	        if (subquest.id == "UpgradeFireBees")
	            subquest.id = "UpgradeBeeHive";
	    }

		base.Setup(c, r);
	}

	public override void Spread()
	{
		base.Spread();

		if (subquests.Count == 0)
			return;

		// Average subquest progress, using integer division: 100 and 50 give 150 / 2 = 75, and
		// 100, 100 and 50 give 250 / 3 = 83.
		var feature = subquests.ToCellOfCollection(q => q.progress).Select(ints => ints.Sum() / subquests.Count);
		progress.SetInputCell(feature);

		// Moves fresh subquests to InProcess first; without this, the derived state below would
		// stay Started.
		if (state.value == QuestProgress.Started)
			subquests.Where(quest => quest.state.value == QuestProgress.Started).ForEach(quest => quest.state.value = QuestProgress.InProcess);

		var descRes = subquests.ToCellOfCollection(quest => quest.reactiveDescription).Select(strs => string.Join(" ", strs.ToArray()));
		description.SetInputCell(descRes);

		// Any Started subquest keeps the quest Started, all Complete makes it Complete, and any
		// other mix gives InProcess.
		var res = subquests.ToCellOfCollection(q => q.state).Select(progresses =>
		      {
		          var stateses = progresses.ToArray();
		          if (stateses.Any(questProgress => questProgress == QuestProgress.Started)) return QuestProgress.Started;
		          return stateses.All(p => p == QuestProgress.Complete) ? QuestProgress.Complete : QuestProgress.InProcess;
		      }
		  );

		state.SetInputCell(res);

        state.ListenUpdates(s =>
        {
            if (s == QuestProgress.Complete)
                finishedOnLevel = root.level.value;
        }).AddTo(this);

	    // Simple quests are keyed by their subquest ids joined with underscores, so A and B give
	    // A_B; every other type shares the id Super.
	    if (questType == QuestType.Simple)
	        _id = string.Join("_", subquests.Select(quest => quest.id).ToArray());
	    else
	        _id = "Super";

		if (!_rollded)
			RollReward();
	}

	public void ApplyReward(PrimalBody body)
	{
		// The activate date cell starts at the current time and is then set to DateTime.MaxValue.
		var chest = new ChestStored { acquiredFrom = ChestSource.Quest, nodeLevel = finishedOnLevel, activateDate = new Cell<DateTime>(root.GetNow()), id = chestId };
        chest.activateDate.value = DateTime.MaxValue;
		chest.SetLevel(finishedOnLevel);

		// A result above zero counts as success and is passed to GiveChest; the command is queued
		// only when the controller is executing nothing.
		int res = body.TryAddChest(GameMode.Random, chest);
		if (res > 0)
		{
            if (!GameController.instance.currentlyExecuting.Any())
                GameController.instance.PushCommand(new GiveChest(chest, res), false, false);

			AnalyticsUtils.Chests("Quest", questType.ToString(), _id, chest.id, chest.chestLevel.ToString());
		}
		
		foreach (var reward in subRewards)
		{
		    AnalyticsUtils.QuestReward(_id, reward);
			reward.Apply(root, 0);
		}
		// Because the list is cleared after applying, a repeat call applies no sub-rewards.
		subRewards.Clear();

	    ToSleep();
	}

	public void RollReward()
	{
		subRewards.Clear();
		var battleDesign = GameData.instance.battleDesign;
		chestId = GameData.bd.questChestByType[questType];
		if (questType == QuestType.Simple)
		{
            // A simple quest gets a booster only when the roll is below questBoostChance and the
            // booster tutorial flag is set; otherwise it gets gems.
            var tutorialHelpChance = root.random.NextFloat() < GameData.instance.battleDesign.questBoostChance;
            if (tutorialHelpChance && root.tutorialCustomTrigger.boosterTutorial.value)
            {
			    var reward = new RewardConsumables();
				reward.RollOneBoost(root, GameData.bd.questBoostAmount);
				subRewards.Add(reward);
			}
	        else
			{
				// Picks a crystal count weighted by questCrystalType at that count's index;
				// IndexOf returns the first match, so duplicate counts share one weight.
				var value = battleDesign.questCrystalCount.WeightedRandomElement(c => battleDesign.questCrystalType[battleDesign.questCrystalCount.IndexOf(c)], root.random);
				var reward = new RewardGems { count = value };
				subRewards.Add(reward);
            }
            _rollded = true;
		}
		else
		{
            _rollded = true;
		}
	}

	public void AddSubQuest(SubQuest sub)
	{
		subquests.Add(sub);
		// Creates the id array on the first subquest and appends each later id.
		id = id == null ? new string[] { sub.id } : id.Concat(sub.id.Lift()).ToArray();
		// Replaces the list rather than merging it, so the last added subquest's list wins.
		questOpposites = sub.questOpposite;
	}
}
