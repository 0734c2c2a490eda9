/*
 * Experience reward sized by monster type and level. Roll multiplies the type coefficient by the
 * experience listed for the closest monster level, InternalRoll scales it, Apply adds it to the
 * player's experience, and GetTrophies shows it with chestDelta bounds.
 */
using System;
using System.Collections.Generic;
using MsgPack.Serialization;
using Newtonsoft.Json;

[Serializable]
[JsonObject]
public class RewardExperience : RewardBase {
	[MessagePackMember(7)] public int count;

	public RewardExperience() {
		typeOfReward = ChestRewardType.Experience;
	}

	public RewardExperience(string _formula) : base(_formula) {
		typeOfReward = ChestRewardType.Experience;
	}

	public override void InternalRoll(PrimalBody body, ChestSource source, int nodeLevel, CollorType collor, string id,int playerLevel,
		float mult, bool noRandom, bool hardcoded = false) {
		// A hardcoded or rolled reward keeps its stored count, which is still scaled by mult.
		if (!hardcoded && !isRolled) {
			count = Roll(sourceMonstersType, nodeLevel);
		}

		count = (int) Math.Ceiling((double)(count * mult));

		
	}

	public int Roll(MonsterType monsterType, int level) {
		// Example: coefficient 1.5 and 30 experience at the closest level give 45.
		int lvlExp = (int) Math.Ceiling(GameData.instance.battleDesign.ExpTypeCoeff[(int) monsterType] * GameData.instance.monsterExp[Utils.FindClosestValueIndex(GameData.instance.monstersLevel, level)]);
		return lvlExp;
	}

	public override void Apply(PrimalBody body, int amount = 0) {
		body.experience.value += count;
		
	}

	public override IEnumerable<RewardInfo> GetTrophies(PrimalBody body, ChestSource source, MonsterType monsterType, 
		int nodeLevel, CollorType collor, string id, bool hardcodedCampaign, int playerLevel) {
		var count = hardcodedCampaign || isRolled ? this.count : Roll(monsterType, nodeLevel);
		var min = (int) Math.Ceiling(count * (1 - GameData.instance.battleDesign.chestDelta));
		var max = (int) Math.Ceiling(count * (1 + GameData.instance.battleDesign.chestDelta));
		yield return new RewardInfo("EXP", count, min, max, "xp", RewardInfoSpriteType.Resource);
	}
}
