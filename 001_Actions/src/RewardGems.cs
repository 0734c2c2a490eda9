/*
 * Gem reward: RollInner scaled by mult, with a chestDelta random spread unless noRandom is set.
 * Apply adds the count to body.acorn, and GetTrophies shows it with bounds.
 */
using System;
using System.Collections.Generic;
using MsgPack.Serialization;
using Newtonsoft.Json;

[Serializable]
[JsonObject]
public class RewardGems : RewardBase {
	[MessagePackMember(7)] public int count;

	public RewardGems() {
		typeOfReward = ChestRewardType.Gem;
	}

	public RewardGems(string _formula) : base(_formula) {
		typeOfReward = ChestRewardType.Gem;
	}

	public override void InternalRoll(PrimalBody body, ChestSource source, int nodeLevel, CollorType collor, string id,int playerLevel,
		float mult, bool noRandom, bool hardcoded = false) {
		if (noRandom) {
			count = (int) Math.Ceiling((double) (RollInner(body, source, nodeLevel, id, playerLevel)) * mult);
		}
		else {
			// Example: base 10, mult 1, random 0.5 and chestDelta 0.2 give ceil(10 × 1.1) = 11.
			count = (int) Math.Ceiling((double) (RollInner(body, source, nodeLevel, id, playerLevel) * mult *
			                                     (1 + body.random.Range(-1f, 1f) *
			                                      GameData.instance.battleDesign.chestDelta)));
		}
	}

	public override void Apply(PrimalBody body, int amount = 0) {
		body.acorn.value += count;
	}

	public override  IEnumerable<RewardInfo> GetTrophies(PrimalBody body, ChestSource source, MonsterType monsterType, int nodeLevel, CollorType collor, string id,
		bool hardcodedCampaign, int playerLevel) {
		
		// Unrolled rewards preview a roll on a clone that uses the global random instead of
		// body.random.
		int count = hardcodedCampaign || isRolled ? this.count : this.Clone().RollInner(body, source, nodeLevel, id, playerLevel, Utils.Random.Global);
		int min = (int)Math.Ceiling(count * (1 - GameData.instance.battleDesign.chestDelta));
		int max = (int)Math.Ceiling(count * (1 + GameData.instance.battleDesign.chestDelta));
		yield return new RewardInfo("gem", count, min, max, "gem", RewardInfoSpriteType.Gem);
	}
}
