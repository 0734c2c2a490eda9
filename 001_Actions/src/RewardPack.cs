/*
 * Holds the rewards for a monster type and location, merges new rewards in, and rolls and grants
 * them as a group. Add folds resources with the same icon, experience and gems into an existing
 * entry, and appends a clone otherwise. Roll rolls every item once for the level's game mode.
 * Apply rolls first when needed, then grants each item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MsgPack.Serialization;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class RewardPack {
	[MessagePackMember(1)] [MessagePackEnumMember] public MonsterType type;
	[MessagePackMember(0)] [MessagePackEnumMember] public LocationType source = LocationType.Campaign;

	/// <summary>
	/// Set by Roll; Apply rolls first while it is false.
	/// </summary>
	public bool rolled;

	public bool hardcoded;

	[MessagePackMember(2)] [MessagePackRuntimeCollectionItemType]
	public List<RewardBase> items = new List<RewardBase>();

	public RewardPack() { }

	public void Add(RewardPack other) {
		foreach (RewardBase item in other.items) {
			this.Add(item);
		}
	}

	public void Add(RewardBase reward) {
		var added = false;

		// Merging sums counts into the first matching entry: resources by icon name, experience
		// and gems by type alone.
		if (reward.typeOfReward == ChestRewardType.Resources) {
			var rew = items.OfType<RewardResources>().FirstOrDefault(
				val => val.content.iconName() == (((RewardResources)(object)reward).content.iconName()));
			if (rew != null) {
				rew.content.count += ((RewardResources)(object)reward).content.count;
				added = true;
			}
		} else if (reward.typeOfReward == ChestRewardType.Experience) {
			var rew = items.OfType<RewardExperience>().FirstOrDefault();
			if (rew != null) {
				rew.count += ((RewardExperience)(object)reward).count;
				added = true;
			}
		}
		else if (reward.typeOfReward == ChestRewardType.Gem) {
			RewardGems rew = items.OfType<RewardGems>().FirstOrDefault();
			if (rew != null) {
				rew.count += ((RewardGems)(object)reward).count;
				added = true;
			}
		}

		if (!added) {
			items.Add(reward.Clone<RewardBase>());
		}
	}

	public void Roll(PrimalBody body, LevelSteps level, float mult, bool noRandom, int lvl) {

		// GameMode.Any keeps the Campaign source; any unlisted mode throws.
		ChestSource source = ChestSource.Campaign;
		switch (level.gameMode) {
			case GameMode.Campaign:
				source = ChestSource.Campaign;
				break;
			case GameMode.Tournament:
				source = ChestSource.TournamentWin;
				break;
			case GameMode.Random:
				source = ChestSource.RandomMap;
				break;
			case GameMode.Any:
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}


		foreach (RewardBase item in items) {
			// lvl serves as both node level and player level, with an empty id and the pack's
			// hardcoded flag.
			item.Roll(body, source, lvl, level.source.collor, string.Empty, lvl, mult, noRandom, this.hardcoded);
		}

		rolled = true;
	}

	public void Apply(PrimalBody body, LevelSteps level, float mult, bool noRandom, int lvl) {
		if (!rolled) {
			Roll(body, level, mult, noRandom, lvl);
		}

		foreach (RewardBase item in items) {
			item.Apply(body);
		}
	}
}
