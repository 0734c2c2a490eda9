/*
 * DamageAbility is the base for damaging abilities. A binding on the level keeps
 * damageCoefPerLevel current, Hit snapshots the stats into a HitInfo that actions carry, and
 * GetTotalDamage gives a whole-number estimate from a supplied level coefficient.
 */
using MsgPack.Serialization;
using Newtonsoft.Json;
using System;

[Serializable]
public class DamageAbility : BaseAbility
{
    [AbilityAttrib(0), ViewAbilityAttrib(0), IsDamage]
    public Stats.Damage damage = new Stats.Damage();

    public Stats.CritStrike critStrike = new Stats.CritStrike();

    [AbilityAttrib(1), ViewAbilityAttrib(2), DamageMultAttr]
    public Stats.CritMultiplier critMultiplier = new Stats.CritMultiplier();

    [AbilityAttrib(2), IsPercentValue, IsChance]
    public Stats.CritChance critChance = new Stats.CritChance();

    [AbilityAttrib(3)]
    public Stats.StrikeCount strikeCount = new Stats.StrikeCount();

    public FloatCell damageCoefPerLevel = new FloatCell(1f);
    public AdditiveSubstance damageDebuffSubstance = new AdditiveSubstance(1);

    [AbilityAttrib(0), ViewAbilityAttrib(0)]
    public Stats.TotalDamage totalDamage = new Stats.TotalDamage();

    [AbilityAttrib(0), ViewAbilityAttrib(0), IsDamage]
    public Stats.DamagePerHit damagPerHit = new Stats.DamagePerHit();

    [AbilityAttrib(0), ViewAbilityAttrib(0), IsDamage]
    public Stats.DamagePerTarget damagePerTarget = new Stats.DamagePerTarget();

    public override string filledDescription
    {
        get
        {
            return description.ComposeDescription(this, damage.value);
        }
    }

    public bool sideEffectDamage;
    [JsonIgnore]
    public float bonusDamageTemporary;

    public override void WakeUp()
    {
        base.WakeUp();
        // The coefficient is abilityScalePerLevel^(level − 1), so a scale of 1.1 gives 1 at level
        // 1 and 1.21 at level 3.
        collect = state.level.Bind(val =>
        {
            damageCoefPerLevel.value = (float)Math.Pow(root.root.gameData.battleDesign.abilityScalePerLevel, val - 1);
        });
        // The one-off bonus is cleared on each wake-up.
        bonusDamageTemporary = 0f;
    }

    public HitInfo Hit()
    {
        return new HitInfo
        {
            id = id,
            color = color,
            damage = damage.baseValue * damageCoefPerLevel.value / damageDebuffSubstance.value + bonusDamageTemporary / strikeCount.value,
            critChance = critChance.value,
            critMult = critMultiplier.value,
            isSideEffectDamage = sideEffectDamage,
            sourceDamage = sourceHitDamage.Card,
            marks = marks
        };
    }

    /// <summary>
    /// This ignores the debuff and the bonus and uses the passed levelCoef. With base 10 and
    /// coefficient 1.25 it floors to 12, then multiplies by the truncated strike count when that
    /// exceeds 1 (3 strikes give 36), otherwise by 3 for All, 2 for BackRow, and 1 for any other
    /// target.
    /// </summary>
    public virtual float GetTotalDamage(float levelCoef)
    {
        if (strikeCount.value > 1f)
        {
            return (float)Math.Floor(damage.baseValue * levelCoef) * (int) strikeCount.value;
        }
        else if (target == AbilityTarget.All || target == AbilityTarget.BackRow)
        {
            return (float)Math.Floor(damage.baseValue * levelCoef) * (target == AbilityTarget.All ? 3 : 2);
        }
        else
        {
            return (float)Math.Floor(damage.baseValue * levelCoef);
        }
    }
}
