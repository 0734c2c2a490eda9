/*
 * Resource reward of type Res0 in the chest's color. Roll sizes it from the monster type
 * coefficient and the drop at the closest listed level. InternalRoll applies a chestDelta spread
 * and mult, Apply grants it and logs the new total, and GetTrophies shows it with bounds.
 */
using System;
using System.Collections.Generic;
using MsgPack.Serialization;
using Newtonsoft.Json;

[Serializable]
[JsonObject]
public class RewardResources : RewardBase {
	[MessagePackMember(7)] public UpgradeResource content = new UpgradeResource();

	public RewardResources() {
		typeOfReward = ChestRewardType.Resources;
	}

	public RewardResources(string _formula) : base(_formula) {
		typeOfReward = ChestRewardType.Resources;
	}

	/// <summary>
	/// Keeps the default UpgradeResource and only sets its count.
	/// </summary>
	public RewardResources(int _count) {
		typeOfReward = ChestRewardType.Resources;
		content.count = _count;
	}

	public override void InternalRoll(PrimalBody body, ChestSource source, int nodeLevel, CollorType collor, string id,int playerLevel,
		float mult, bool noRandom, bool hardcoded = false) {
		// A fresh reward replaces content with a Res0 resource of the chest color; hardcoded or
		// rolled rewards keep theirs but are still spread and scaled.
		if (!hardcoded && !isRolled) {
			content = new UpgradeResource(0, UpResourceType.Res0, collor);
			content.count = Roll(sourceMonstersType, nodeLevel);
		}

		float randomMult = 1 + body.random.Range(-1f, 1f) * GameData.instance.battleDesign.chestDelta;
		if (noRandom) {
			randomMult = 1f;
		}
		
		// Example: 40 with random factor 0.9 and mult 1 becomes 36.
		content.count = (int)Math.Ceiling(content.count * randomMult * mult);
	}

	public int Roll(MonsterType monsterType, int level) {
		int lvlRes = (int) Math.Ceiling(GameData.instance.battleDesign.Res0TypeCoeff[(int) monsterType] *
		                                GameData.instance.monsterDrop[
			                                Utils.FindClosestValueIndex(GameData.instance.monstersLevel, level)]);
		return lvlRes;
	}

	public override void Apply(PrimalBody body, int amount = 0) {
		content.Apply(body, 1);
		body.logger.Log("apply res" + content.color + " " + content.count + " to " + content.Current(body));
	}

	public override  IEnumerable<RewardInfo> GetTrophies(PrimalBody body, ChestSource source, MonsterType monsterType,
		int nodeLevel, CollorType collor, string id,bool hardcodedCampaign, int playerLevel) {
		// Display uses a fresh Res0 resource of the given color unless the campaign is hardcoded or the reward is already rolled.
		if (!hardcodedCampaign && !isRolled) {
			// This overwrites content on this instance, so displaying an unrolled reward changes
			// it.
			content = new UpgradeResource(0, UpResourceType.Res0, collor);
		}

		int count = hardcodedCampaign || isRolled ? content.count : Roll(monsterType, nodeLevel);
		int min = (int)Math.Ceiling(count * (1 - GameData.instance.battleDesign.chestDelta));
		int max = (int)Math.Ceiling(count * (1 + GameData.instance.battleDesign.chestDelta));
		// A zero or negative count yields no entry.
		if (count > 0) {
			yield return new RewardInfo(content.type.ToString(), count, min, max,content.iconName(), RewardInfoSpriteType.Resource);
		}
	}
}
