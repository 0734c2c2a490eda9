/*
 * Tracks campaign progress for one chapter. It keeps a marker state for each level, each with
 * Lock, Unlock or Complete progress, and derives the chapter's own status from them. FillMarkers
 * needs info set. It creates a marker for each described level and makes each marker's
 * reachability depend on its predecessors and on the number of completed champion levels. It also
 * builds the chapter's completed cell, which the next chapter's Spread reads. Spread binds chapter
 * status to all marker progresses and to the previous chapter's completion, and marks a level's
 * marker Complete on a victory. MonsterInformation holds enemy tuning with level-scaled
 * coefficients, and Offer pays a list of prices to apply an item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MsgPack.Serialization;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class LocalMapState : Organism<PrimalBody, PrimalBody>
{
	[MessagePackMember(0)]
	public string id;

	[MessagePackMember(1)]
	public int numericId = -1;

	[JsonIgnore]
	public LocationDescriptor info;

	[MessagePackMember(2)]
	public BioCollection<MarkerState> markers = new BioCollection<MarkerState>();

	[JsonIgnore]
	public ICell<int> championCount;

	[MessagePackMember(3)]
	public Cell<bool> isNew = new Cell<bool>(true);

	[MessagePackMember(4)]
	public Cell<ProgressLocation> status = new Cell<ProgressLocation>(ProgressLocation.Lock);

	[JsonIgnore]
	public ICell<bool> completed;

	[MessagePackMember(5)]
	public bool unlockOverride;

	public LocalMapState() { }

	public override void Spread()
	{
		base.Spread();
		// Position of this chapter in root.chapters, matched by descriptor id; a previousIdx below
		// zero means there is no earlier chapter to depend on.
		int currentIndx = root.chapters.IndexOf(mapState => mapState.info.id == id);
		int previousIdx = currentIndx - 1;

		// Recomputes status on any marker progress change. Status is Done when every marker is
		// Complete. It is Unlock when the previous chapter is completed, this is the first
		// chapter, or unlockOverride is set. Otherwise it is Lock. With no markers All is true, so
		// an empty chapter reads as Done.
		markers
			.ToCellOfCollection(state => state.progress)
			.Select(progresses => progresses)
			.Bind(val =>
			 {
				 bool complete = val.All(progress => progress == MarkerProgress.Complete);
				 if (complete)
				 {
					 status.value = ProgressLocation.Done;
				 }
				 else if ((previousIdx >= 0 && root.chapters[previousIdx].completed.value) || (currentIndx == 0 || unlockOverride))
				 {
					 status.value = ProgressLocation.Unlock;
				 }
				 else
				 {
					 status.value = ProgressLocation.Lock;
				 }
			 });

		// When the previous chapter's completed cell yields true, a still-locked chapter becomes
		// Unlock; a chapter already Done or Unlock is left as it is.
		if (previousIdx >= 0 && root.chapters[previousIdx] != null)
		{
			root.chapters[previousIdx]
				.completed
				.WhenOnce(val => val)
				.Listen(() =>
				{
					if (status.value == ProgressLocation.Lock)
					{
						status.value = ProgressLocation.Unlock;
					}
				});
		}
		// A victory in a level of this chapter marks its marker Complete, which drives the status
		// binding above and the reachability of markers that list it as previous; two tutorial
		// marker ids also set global flags on root.
		root.instanceController.levelFinished.Listen(val =>
		{
			MarkerState marker = markers.FirstOrDefault(m => m.info.id == val.level.source.id);
			if(marker != null && val.victory)
			{
				if(marker.id == "TutorNode12")
				{
					root.bossLevel12Complited.value = true;
				}
				if(marker.id == "TutorNode4")
				{
					root.criticalDamageEnabled.value = true;
				}
				marker.progress.value = MarkerProgress.Complete;
			}
		});
	}

	/// <summary>
	/// Returns the marker with this id, creating it in Lock state and adding it to markers when
	/// absent. Either way info is refreshed from the chapter descriptor. This needs info to be set,
	/// and First throws if the descriptor has no level with this id.
	/// </summary>
	public MarkerState GetMarkerState(string id)
	{
		MarkerState state = markers.FirstOrDefault(val => val.id == id);

		if (state == null)
		{
			state = new MarkerState();
			state.id = id;
			state.progress = new Cell<MarkerProgress>(MarkerProgress.Lock);
			markers.Add(state);
		}

		state.info = info.levels.First(val => val.id == id);

		return state;
	}

	/// <summary>
	/// Matches on the descriptor's numericId, not the string id, so every marker's info must be
	/// set; returns null when nothing matches.
	/// </summary>
	public MarkerState GetMarkerState(int id)
	{
		MarkerState state = markers.FirstOrDefault(val => val.info.numericId == id);
		return state;
	}

	/// <summary>
	/// Sets every marker's progress to Unlock rather than Lock.
	/// </summary>
	public void Reset()
	{
		foreach (var nodeProgress in markers)
		{
			nodeProgress.progress.value = MarkerProgress.Unlock;
		}
	}

	public void FillMarkers(PrimalBody body)
	{
		// Without a descriptor nothing is built, leaving championCount and completed unassigned.
		if (info == null)
		{
			return;
		}
		// Ensures a marker with info exists for each described level; CheckMarkers then drops
		// markers lacking info or a progress cell.
		foreach (LocalMarkerDescription val in info.levels)
		{
			GetMarkerState(val.id);
		}
		CheckMarkers();

		// Live count of Champion markers whose progress is Complete; for example, three champions
		// at Complete, Lock, Complete give 2.
		ICell<int> count =
			markers
			.Where(val => val.info.type == MarkerType.Champion)
			.Select(val1 => val1.progress)
			.ToCellOfCollection()
			.Select(val2 => val2.Sum(val3 => Convert.ToInt32(val3 == MarkerProgress.Complete)));

		championCount = count;

		foreach (MarkerState item in markers)
		{
			MarkerState markerCapture = item;

			markerCapture.previous = new List<MarkerState>();

			// Resolves predecessor ids to marker states; ids without a matching marker are
			// skipped.
			foreach (string minionDescription in markerCapture.info.previous)
			{
				string previousId = minionDescription;
				MarkerState markerState1 = markers.FirstOrDefault(val => val.info.id == previousId);

				if (markerState1 != null)
				{
					markerCapture.previous.Add(markerState1);
				}
			}
			// A marker with predecessors is reachable when at least one predecessor is Complete
			// and championCount is at least info.miniBossRequirement. With requirement 2 and one
			// completed champion, it stays unreachable even after a predecessor is done. Markers
			// without predecessors, or all markers when GarbageConstants.unlockAllLevels is set,
			// are always reachable.
			if (markerCapture.previous.Count > 0 && !GarbageConstants.unlockAllLevels)
			{
				var all = markerCapture.previous
					.Select(val => val.progress)
					.ToCellOfCollection()
					.Select(val1 => val1.Any(val2 => val2 == MarkerProgress.Complete));

				var reachable = all
					.SelectMany(
					r => championCount,
					(r, c) => r && c >= markerCapture.info.miniBossRequirement);

				markerCapture.reachable = reachable;
			}
			else
			{
				markerCapture.reachable = new StaticCell<bool>(true);
			}
			MarkerState marker1 = item;
			// Promotes a locked marker to Unlock once it is reachable; Unlock and Complete markers
			// are left alone.
			item.reachable.Bind(val =>
			{
				if (val && marker1.progress.value == MarkerProgress.Lock)
				{
					marker1.progress.value = MarkerProgress.Unlock;
				}
			});
			// A marker already Complete here grants its level's unlocked monsters to body, adding
			// each only if not already present.
			if (markerCapture.progress.value == MarkerProgress.Complete)
			{
				markerCapture.info.unlockedMonsters.ForEach(delegate (string mid)
				{
					body.unlockedMonsters.AddIfNotContains(mid);
				});
			}
		}
		// True when every marker is Complete, and also when there are no markers.
		completed =
			markers
			.ToCellOfCollection(state => state.progress)
			.Select(progresses => progresses.All(progress => progress == MarkerProgress.Complete));
	}

	public LevelSteps GenerateLevel(LocalMarkerDescription i)
	{
		return LevelGenerator.Generate(i, root);
	}

	/// <summary>
	/// Iterates a ToList copy so markers can be removed during the loop; removed markers are those
	/// missing info or progress, which other methods dereference.
	/// </summary>
	public void CheckMarkers()
	{
		foreach (MarkerState m in markers.ToList())
		{
			if(m.info == null)
			{
				markers.Remove(m);
			}
			if(m.progress == null)
			{
				markers.Remove(m);
			}
		}
	}

}

/// <summary>
/// Enemy definition data; multipliers and scales default to 1, while forceHp and dropChanceOverride
/// default to -1.
/// </summary>
[Serializable]
public class MonsterInformation
{
	public string id = string.Empty;

	public string set = string.Empty;

	public float damageMult = 1f;

	public float hpMult = 1f;

	public List<MonsterImmunity> Immunity = new List<MonsterImmunity>();

	public float hpCoeff = 1f;

	public float initialHealthPercent = 1f;

	public float baseResist;

	public float coreness;

	public float level;

	public Difficulty difficulty = Difficulty.Normal;

	public string forceModel = string.Empty;

	public float modelScale = 1f;

	public float forceHp = -1f;

	public float dropChanceOverride = -1f;

	public PositionRestriction pos;

	public EnemyType type;

	public Role role;

	public int forceSkin;

	public float positionOffset;

	public string icon;

	public bool spec;

	public RewardPack drop;

	public List<EnemyEffect> effects = new List<EnemyEffect>();

	public List<EnemyEffect> passiveAbilities = new List<EnemyEffect>();

	public List<EnemyAbility> activeAbilities = new List<EnemyAbility>();

	public DeathComposer death = new DeathComposer();

	public bool summoned;

	public float generationWeight = 1f;

	public bool withoutAppear;

	public string abilityPreview;

	[JsonIgnore]
	public BaseLocalization localization
	{
		get
		{
			// Looked up by forceModel, not id; when nothing matches, BaseLocalization.empty is
			// returned.
			return LocalizationManager.instance.monsters.Find(val => val.ID == forceModel) ?? BaseLocalization.empty;
		}
	}

	[JsonIgnore]
	public string name
	{
		get
		{
			return localization.GetValue("Title");
		}
	}

	[JsonIgnore]
	public string description
	{
		get
		{
			return localization.GetValue("Description");
		}
	}

	[JsonIgnore]
	public float hpLevelCoef
	{
		get
		{
			// Exponential in level and 1 at level 1: with healScale 1.1, a level-3 monster gets
			// 1.1^2 = 1.21.
			return (float)Math.Pow(GameData.instance.battleDesign.healScale, level - 1f);
		}
	}

	[JsonIgnore]
	public float damageLevelCoef
	{
		get
		{
			return (float)Math.Pow(GameData.instance.battleDesign.mobDamageScale, level - 1f);
		}
	}

	[JsonIgnore]
	public float resist
	{
		get
		{
			// Linear in level: baseResist 0.2 and mobResistIncrease 0.05 give 0.2 + 2 × 0.05 = 0.3
			// at level 3.
			return baseResist + (level - 1f) * GameData.instance.battleDesign.mobResistIncrease;
		}
	}

	public float tank;

	public float dd;

	public float support;

	public float control;

	public float[] normalizedStats
	{
		get
		{
			return Utils.NormalizeFloatRange(new[] { tank, dd, support, control }.Some()).ToArray();
		}
	}

	public MonsterType monsterType;

	/// <summary>
	/// MemberwiseClone copies shallowly, so the four lists are rebuilt and each effect and ability
	/// is cloned; Immunity entries and other reference fields stay shared with the source.
	/// </summary>
	public MonsterInformation Copy()
	{
		MonsterInformation result = (MonsterInformation)MemberwiseClone();
		result.Immunity = new List<MonsterImmunity>(Immunity);
		result.effects = new List<EnemyEffect>(effects.Select(Utils.Clone));
		result.passiveAbilities = new List<EnemyEffect>(passiveAbilities.Select(Utils.Clone));
		result.activeAbilities = new List<EnemyAbility>(activeAbilities.Select(Utils.Clone));
		return result;
	}
}

/// <summary>
/// Buys one unit: every price must be available before any is paid, then the item is applied once;
/// on failure nothing is paid and an error is logged.
/// </summary>
[Serializable]
public class Offer<TType> where TType : ITrophy
{
	public TType item;

	public List<IPrice> cost;

	public bool SufficientResources(PrimalBody body)
	{
		return cost.All(element => element.Available(body, 1));
	}

	public bool BuyItem(PrimalBody body)
	{
		if (SufficientResources(body))
		{
			cost.ForEach(delegate (IPrice val)
			{
				val.Pay(body, 1);
			});
			item.Apply(body, 1);
			return true;
		}
		Debug.LogError("don't have resources");
		return false;
	}
}
