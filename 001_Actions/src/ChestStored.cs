using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

/// <summary>
/// A held chest: where it came from, the levels its rewards roll at, and its opening timer. It is
/// locked until activated, in progress until activateDate, then ready to open.
/// </summary>
[Serializable]
public class ChestStored
{
	public string id;
	public ChestSource acquiredFrom;
	public CollorType collor;
	public int chestLevel;
	public int monsterLevel;
	public int nodeLevel;
	public bool isTutorial;

	/// <summary>
	/// When the timer ends. The minimum date (the default) reads as ready at once; chests put into
	/// a slot get the maximum date until they are activated.
	/// </summary>
	public Cell<DateTime> activateDate = new Cell<DateTime>(DateTime.MinValue);
	public Cell<bool> isAcivated = new Cell<bool>(false);

	[NonSerialized] private Cell<ChestStatus> status;
	[NonSerialized] private ConnectionCollector statusConnections;
	[NonSerialized] private int skipCost;
	[NonSerialized] private bool skipped;

	[JsonIgnore]
	public Chest chestPrototype
	{
		get { return GameData.instance.chests.FirstOrDefault(val => val.id == id); }
	}

	[JsonIgnore]
	public string name
	{
		get { return chestPrototype.name; }
	}

	public ChestStored Clone(bool fresh)
	{
		var clone = GameDataLoader.Clone(this);
		if (fresh)
		{
			clone.activateDate = new Cell<DateTime>(DateTime.MinValue);
			clone.isAcivated = new Cell<bool>(false);
		}
		return clone;
	}

	public void SetLevel(float level)
	{
		chestLevel = (int)level;
	}

	/// <summary>
	/// A prototype chest with a hardcoded reward pack gives exactly what the pack holds in the
	/// campaign instead of rolling it.
	/// </summary>
	public bool HardcodedCampaign()
	{
		return acquiredFrom == ChestSource.Campaign && chestPrototype.rewards.hardcoded;
	}

	public Cell<ChestStatus> Status(PrimalBody body)
	{
		if (status == null)
		{
			status = new Cell<ChestStatus>(CurrentStatus(body.GetNow()));
			statusConnections = new ConnectionCollector();
			statusConnections.add = body.now.ListenUpdates(now => status.value = CurrentStatus(now));
			statusConnections.add = activateDate.ListenUpdates(_ => status.value = CurrentStatus(body.GetNow()));
			statusConnections.add = isAcivated.ListenUpdates(_ => status.value = CurrentStatus(body.GetNow()));
		}
		else
			status.value = CurrentStatus(body.GetNow());
		return status;
	}

	ChestStatus CurrentStatus(DateTime now)
	{
		if (activateDate.value <= now)
			return ChestStatus.Ready;
		return isAcivated.value ? ChestStatus.InProgress : ChestStatus.Lock;
	}

	/// <summary>
	/// Starts the timer: the chest opens after its prototype's opening time for the player level.
	/// </summary>
	public void Activate(PrimalBody body)
	{
		activateDate.value = body.GetNow().AddMinutes(body.chestController.GetOpenTimeMinutes(chestPrototype));
		isAcivated.value = true;
		new ActivateChestMessage { slotNumber = SlotIndex(body) }.Send();
	}

	/// <summary>
	/// A locked chest costs its full skip cost; while the timer runs the cost falls with the time
	/// left (at least 1); a ready chest costs nothing.
	/// </summary>
	public int GetSkipCost(PrimalBody body)
	{
		var fullCost = body.chestController.GetSkipCost(chestPrototype);
		var state = Status(body).value;
		if (state == ChestStatus.Ready)
			return 0;
		var openMinutes = body.chestController.GetOpenTimeMinutes(chestPrototype);
		if (state == ChestStatus.Lock || openMinutes <= 0)
			return fullCost;
		var timeCoef = (activateDate.value - body.GetNow()).TotalMinutes / openMinutes;
		return Math.Max(1, (int)Math.Floor(timeCoef * fullCost));
	}

	/// <summary>
	/// The cost shown: a tutorial chest shows its full price, since its timer is shown full.
	/// </summary>
	public int GetCostUI(PrimalBody body)
	{
		return isTutorial ? body.chestController.GetSkipCost(chestPrototype) : GetSkipCost(body);
	}

	/// <summary>
	/// Pays the cost in acorns and makes the chest ready; false when the player cannot pay.
	/// </summary>
	public bool TrySkip(PrimalBody body, int cost)
	{
		if (!new Acorn(cost).Pay(body))
			return false;
		skipCost = cost;
		skipped = true;
		isAcivated.value = true;
		activateDate.value = DateTime.MinValue;
		AnalyticsUtils.Crystals(id, CrystalActionType.speed_up, cost, "chest", string.Empty, string.Empty, ComeType.decome);
		return true;
	}

	/// <summary>
	/// What the chest may give, as the reward windows show it before opening. Worked out on copies,
	/// since showing a reward may change it.
	/// </summary>
	public IEnumerable<RewardInfo> PreviewRewards(PrimalBody body)
	{
		var hardcoded = HardcodedCampaign();
		return chestPrototype.rewards.items.Select(r => r.Clone<RewardBase>())
			.SelectMany(r => r.GetTrophies(body, acquiredFrom, MonsterType.Casual, nodeLevel, collor, id, hardcoded, chestLevel)).ToList();
	}

	/// <summary>
	/// Rolls and grants the rewards, and takes the chest out of its slot (a filled slot becomes
	/// empty; the free slot stays free).
	/// </summary>
	public RewardPack OpenChest(PrimalBody body)
	{
		var pack = new RewardPack { hardcoded = HardcodedCampaign() };
		foreach (var item in chestPrototype.rewards.items)
			pack.items.Add(item.Clone<RewardBase>());
		foreach (var item in pack.items)
		{
			item.Roll(body, acquiredFrom, nodeLevel, collor, id, chestLevel, 1f, false, pack.hardcoded);
			item.Apply(body);
		}
		pack.rolled = true;
		AnalyticsUtils.SendChestReward(this, pack.items);

		var slotIndex = SlotIndex(body);
		if (slotIndex != -1)
		{
			new OpenChestMessage { slotNumber = slotIndex, skipCost = skipCost, isSkipped = skipped }.Send();
			var slot = body.chestSlotStatus[slotIndex];
			if (slot.status.value == ChestSlotStatus.Fill)
				slot.status.value = ChestSlotStatus.Empty;
			slot.chest = null;
		}
		if (statusConnections != null)
			statusConnections.DisconnectAll();
		return pack;
	}

	int SlotIndex(PrimalBody body)
	{
		return body.chestSlotStatus.FindIndex(val => val.chest == this);
	}
}
