/*
 * One trackable goal inside a quest. WakeUp turns progressCount and count into a progress value
 * clamped to 0–100, marks the subquest Complete at 100, and keeps the description and a p/c
 * progress text in sync. Progress only moves while MatchMode accepts the current game mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MsgPack.Serialization;
using Newtonsoft.Json;

[Serializable]
[TypeRequired]
public class SubQuest : Organism<Quest, PrimalBody>
{
	[MessagePackMember(0)] public string id;
	[MessagePackMember(1)] public string icon;
	[MessagePackMember(2)] public QuestInternalType questInternalType;
	[MessagePackMember(3)] public GameMode mode = GameMode.Random;
	[MessagePackMember(4)] public UnlockCondition unlockCondition = new UnlockCondition();
	[MessagePackMember(5)] public Cell<QuestProgress> state = new Cell<QuestProgress>(QuestProgress.Started);
	[MessagePackMember(6)] public Cell<float> progressCount = new Cell<float>();
	[MessagePackMember(7)] public Cell<int> progress = new Cell<int>(0);
	[MessagePackMember(8)] public List<string> questOpposite = new List<string>();
	[MessagePackMember(9)] public float questLevelMultiplier = 0f;
	[AbilityAttrib(1)] [MessagePackMember(10)] public int total;
	[MessagePackMember(11)] public Cell<int> count = null;
	[MessagePackMember(12)] public QuestProgress lastShowingState;
	[MessagePackMember(13)] public string internalType;

	[JsonIgnore]
	public BaseLocalization localization
	{
		// Falls back to BaseLocalization.empty when no entry has this id.
		get { return LocalizationManager.instance.quests.Find(val => val.ID == id) ?? BaseLocalization.empty; }
	}

	[JsonIgnore]
	public string name
	{
		get { return localization.GetValue("Title"); }
	}

	[JsonIgnore]
	public string description
	{
		get { return localization.GetValue("Description"); }
	}

	[JsonIgnore]
	public Cell<string> reactiveDescription = new Cell<string>();
	[JsonIgnore]
	public Cell<string> reactiveProgress = new Cell<string>();

	public override void WakeUp()
	{
		base.WakeUp();

		// A null count falls back to a cell seeded from total.
		if (count == null)
			count = new Cell<int>(total);

		// Truncated percentage, or 0 when count is not positive: 3 of 4 gives 75, and 5 of 4 gives
		// 125, which is clamped to 100 below.
		var feature = progressCount.SelectMany(p => count, (p, c) => (int)(c > 0 ? p / c * 100.0f : 0.0f));
		progress.SetInputCell(feature.Select(i => i < 0 ? 0 : (i > 100 ? 100 : i) ));

		// Complete is set when progress reaches 100; nothing here sets the state back.
		progress	.When(i => i == 100)
					.Listen(() => { state.value = QuestProgress.Complete; })
					.AddTo(this);

		reactiveDescription.SetInputCell(count.Select(val => string.Format(description, val)));

		var progressReact = progressCount.SelectMany(p => count, (p, c) => string.Format("{0}/{1}", (int)p, c));
		reactiveProgress.SetInputCell(progressReact);

		// Writes progressCount back down to count whenever it overshoots.
		progressCount.Bind(f => {
			if (f > count.value)
                progressCount.value = count.value;
		}).AddTo(this);
	}

	public void IncreaseProgress(float val)
	{
		if (MatchMode())
			progressCount.value += val;
	}

    public void SetProgress(float val)
    {
        if (MatchMode())
            progressCount.value = val;
    }

    public bool MatchMode()
    {
        // Mode Any always matches; any other mode needs a live instance running that same mode.
        return mode == GameMode.Any || (root.instanceController.isAlive && root.instanceController.mode == mode);
    }
}
