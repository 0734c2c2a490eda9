/*
 * Serializable reward definition. Roll scales the multiplier by specificMultiplier, calls the
 * virtual InternalRoll, which does nothing here, and then marks isRolled. RollInner turns formula
 * into rolledQuantity, using CalculateDublicateLoot for the duplicate-loot factor. Apply and
 * GetTrophies throw in this class, so only overrides provide them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using MsgPack.Serialization;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
[JsonObject]
[TypeRequired]
[MessagePackRuntimeType]
public class RewardBase : ITrophy
{
  /// <summary>
  /// The MessagePack member indices fix the serialized layout; renumbering them changes how stored
  /// rewards are read.
  /// </summary>
  [MessagePackMember(0)] public int      rolledQuantity;
  [MessagePackMember(1)] public ChestRewardType  typeOfReward        = ChestRewardType.Cards;
  [MessagePackMember(2)] public string   formula                     = "5/2*10";
  [MessagePackMember(3)] public float    specificMultiplier          = 1f;
  [MessagePackMember(4)] public float    chance                      = 1f;
  [MessagePackMember(5)] public bool     isRolled;
  [MessagePackMember(6)] public MonsterType sourceMonstersType;

  public RewardBase()
  {
  }

  public RewardBase(string _formula)
  {
    formula = _formula;
  }

  public void Roll(PrimalBody body, ChestSource source, int nodeLevel, CollorType collor, string id, int playerLevel, float mult, bool noRandom, bool hardcoded = false)
  {
    // For example, mult 2 with specificMultiplier 1.5 passes 3. isRolled is set only after
    // InternalRoll returns.
    InternalRoll(body, source, nodeLevel, collor, id, playerLevel, mult * specificMultiplier, noRandom, hardcoded);
    isRolled = true;
  }

  public virtual void InternalRoll(PrimalBody body, ChestSource source, int nodeLevel, CollorType collor, string id, int playerLevel, float mult, bool noRandom, bool hardcoded = false)
  {
  }

  public int RollInner(PrimalBody body, ChestSource source, int nodeLevel, string id, int playerLevel, Utils.RandomGenerator random = null)
  {
    
    if (formula.Contains("rndBetween"))
    {
      // Each digit character becomes one value, so this branch returns only when exactly two
      // digits appear. For example, "rndBetween(2,5)" gives Range(2,5), rounded; any other case
      // falls through.
      var values = formula.Where(char.IsDigit).Select(x => float.Parse(x.ToString())).ToArray();
      if (values.Length == 2)
      {
        return rolledQuantity = MathUtil.RoundToInt((random ?? body.random).Range(values[0], values[1]));
      }
    }
    
    if (formula == "ChestCoeff*PayCoeff*DuplicateLoot")
    {
      rolledQuantity = Mathf.RoundToInt((float) GameData.instance.battleDesign.chestCoefficients[id] * (float)CalculateDublicateLoot(source, nodeLevel, playerLevel));
    }
    else
    {
      rolledQuantity = 0;
      // Any other formula is read as a plain integer. TryParse writes 0 when it fails, as it does
      // for "5/2*10".
      int.TryParse(formula, out rolledQuantity);
    }

    return rolledQuantity;
  }

  public double CalculateDublicateLoot(ChestSource source, int nodeLevel, int playerLevel)
  {
    if (source == ChestSource.Campaign || source == ChestSource.RandomMap)
    {
      // The node level is clamped to 0..58 and matched to the nearest entry of monstersLevel.
      // Other sources index the player table by level minus one, so level 1 gives index 0 and
      // level 80 gives 58.
      return GameData.instance.DuplicateLootMonsters[Utils.FindClosestValueIndex(GameData.instance.monstersLevel, Utils.Clamp(nodeLevel, 0, 58))];
    }
    else
    {
      return GameData.instance.DuplicateLootPlayer[Utils.Clamp(playerLevel - 1, 0, 58)];
    }
  }

  public virtual void Apply([NotNull] PrimalBody body, int amount = 0)
  {
    throw new NotSupportedException();
  }

  public virtual IEnumerable<RewardInfo> GetTrophies(PrimalBody body, ChestSource source, MonsterType monsterType, int nodeLevel, CollorType collor, string id, bool hardcodedCampaign, int playerLevel)
  {
    throw new NotSupportedException();
  }
}
