/*
 * Battle experience reward: the count is RollInner scaled by mult and rounded up, and Apply adds
 * it to the player's experience.
 */
using System;
using MsgPack.Serialization;
using Newtonsoft.Json;

[Serializable]
[JsonObject]
public class RewardExperienceBattle : RewardBase {
	[MessagePackMember(7)] public int count;

	public RewardExperienceBattle() {
		typeOfReward = ChestRewardType.Experience;
	}

	public RewardExperienceBattle(string _formula) : base(_formula) {
		typeOfReward = ChestRewardType.Experience;
	}

	public override void InternalRoll(PrimalBody body, ChestSource source, int nodeLevel, CollorType collor, string id,int playerLevel,
		float mult, bool noRandom, bool hardcoded = false) {
				
		// Both branches give the same scaled count with no random spread; they differ only in
		// where the value becomes a double.
		if (noRandom) {
			count = (int) Math.Ceiling((double) (RollInner(body, source, nodeLevel, id, playerLevel)) * mult);
		}
		else {
			count = (int) Math.Ceiling((double) (RollInner(body, source, nodeLevel, id, playerLevel) * mult));
		}
	}

	public override void Apply(PrimalBody body, int amount = 0) {
		body.experience.value += count;
	}
}
