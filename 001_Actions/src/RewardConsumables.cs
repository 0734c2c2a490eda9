/*
 * Consumable reward: picks one consumable id by weighted chance and a count, grants that many, and
 * reports it for display. InternalRoll and RollOneBoost set rolledID and count, and Apply reads
 * them. GetTrophies shows the rolled values or an unknown preview, and only while the booster
 * tutorial flag is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MsgPack.Serialization;
using Newtonsoft.Json;
using UniRx;

[Serializable]
[JsonObject]
public class RewardConsumables : RewardBase {
	/// <summary>
	/// Pairs of consumable id and pick weight.
	/// </summary>
	[MessagePackMember(8)] public List<UniRx.Tuple<string, float>> chances;
	[MessagePackMember(9)] public int count;
	[MessagePackMember(7)] public string rolledID = string.Empty;

	public RewardConsumables() {
		typeOfReward = ChestRewardType.Consumables;
	}

	public RewardConsumables(string _formula) : base(_formula) {
		typeOfReward = ChestRewardType.Consumables;
	}

	public override void InternalRoll(PrimalBody body, ChestSource source, int nodeLevel, CollorType collor, string id,int playerLevel,
		float mult, bool noRandom, bool hardcoded = false) {
		// The consumable is picked anew unless it is preset or already rolled.
		if (!(hardcoded || isRolled) || string.IsNullOrEmpty(rolledID))
			rolledID = Utils.WeightedRandomElement(chances, tuple => tuple.Item2, body.random).Item1;
		
		// Hardcoded or rolled rewards keep their stored count. The count is then scaled by mult
		// and rounded up, so 3 × 1.5 gives 5.
		int c = hardcoded || isRolled ? count : RollInner(body, source, nodeLevel, id, playerLevel);
		
		
		count = (int) Math.Ceiling(c * mult);
	}

	/// <summary>
	/// Pairs the configured consumable ids with the fixed weights, picks one and sets the count
	/// directly, without scaling.
	/// </summary>
	public void RollOneBoost(PrimalBody body, int countHard = 1) {
		var ids = GameData.instance.consumables.Select(c => c.id);
		var chancesVal = "0.25/0.25/0.25/0.25".Trim().Split('/').Select(c => float.Parse(c, Utils.cultureInfo)).ToList();
		chances = Utils.Zip(ids, chancesVal, (s, f) => new UniRx.Tuple<string, float>(s, f)).ToList();
		rolledID = Utils.WeightedRandomElement(chances, tuple => tuple.Item2, body.random).Item1;
		count = countHard;
	}

	public override void Apply(PrimalBody body, int amount = 0) {
		// Falls back to materializing the card when the id is not among the available consumables.
		var consumablePrototype = body.availableConsumables.FirstOrDefault(b => b.id == rolledID);
		if (consumablePrototype == null) {
			consumablePrototype = body.MaterializeCard(rolledID);
		}

		consumablePrototype.Apply(body, count);
	}

	public override IEnumerable<RewardInfo> GetTrophies(PrimalBody body, ChestSource source, MonsterType monsterType,
		int nodeLevel, CollorType collor, string id, bool hardcodedCampaign, int playerLevel) {
		//fakeinfo
		int itemCount;
		string icon;
		string itemId;
		if (body.tutorialCustomTrigger.boosterTutorial.value) {
			if (hardcodedCampaign || isRolled) {
				itemCount = count;
				icon = body.consumablePrototypes
					.FirstOrDefault(consumable1 => consumable1.id == rolledID)
					.icon;
				itemId = rolledID;
			}
			else {
				RewardConsumables r = this.Clone();
				itemCount = r.RollInner(body, source, nodeLevel, id, playerLevel, Utils.Random.Global);
				icon = "unknown";
				itemId = "unknown";
			}
		}
		else yield break;
		
		// Bounds come from MinMaxRoll when it finds them, otherwise from chestDelta around the
		// count.
		var minmaxRolled = MinMaxRoll();
		int min = minmaxRolled != null ? minmaxRolled[0] : (int)Math.Ceiling(itemCount * (1 - GameData.instance.battleDesign.chestDelta));
		int max = minmaxRolled != null ? minmaxRolled[1] : (int)Math.Ceiling(itemCount * (1 + GameData.instance.battleDesign.chestDelta));
		
		var itemInfo = new RewardInfo(itemId,
			itemCount, min, max,
			icon,RewardInfoSpriteType.Consumable);
		
		yield return itemInfo;
	}
	
	/// <summary>
	/// Each digit character of a formula containing rndBetween becomes one value, so
	/// rndBetween(2,5) gives {2, 5}; any digit count other than two returns null.
	/// </summary>
	private int[] MinMaxRoll() {
		if (formula.Contains("rndBetween")) {
			var minmax = formula
				.Where(char.IsDigit)
				.Select(x => (int.Parse(x.ToString())))
				.ToArray();
			
			if(minmax.Length == 2) return minmax;
		}

		return null;
	}
}
