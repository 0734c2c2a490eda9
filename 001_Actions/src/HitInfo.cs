using System.Collections.Generic;

/// <summary>
/// What a strike carries before it meets its target: base damage, crit odds, colour and source.
/// Roll turns it into a HitResult for one unit.
/// </summary>
public class HitInfo
{
	public string id;
	public float damage;
	/// <summary>
	/// Per-target factor set by the action, e.g. 0.5 against tanks.
	/// </summary>
	public float multiplier = 1f;
	/// <summary>
	/// A fraction: 0.1 is a 10% crit chance.
	/// </summary>
	public float critChance;
	public float critMult = 1f;
	public bool guaranteeCrit;
	public bool antiShields;
	public bool isSideEffectDamage;
	public CollorType color;
	public sourceHitDamage sourceDamage;
	public DotEffectType dotType;
	public BearStrikeAnimationType direction;
	public float animDelay;
	public List<string> marks = new List<string>();

	/// <summary>
	/// Works the hit out against one target: the multiplier, the global, melee and target
	/// processors, then the crit roll and the player's damage multiplier. Each roll gets its own
	/// copy of this info, so changes made for one target never leak to the next.
	/// </summary>
	public HitResult Roll(Unit target, InstanceController ic)
	{
		// Card strikes made while the arms are out are the weapon's.
		if (sourceDamage == sourceHitDamage.Card && dotType == DotEffectType.None && ic.armsAreVisible.value)
			sourceDamage = sourceHitDamage.weapon;

		var result = new HitResult
		{
			info = (HitInfo) MemberwiseClone(),
			unit = target,
			damage = damage * multiplier,
			succesful = true
		};
		result = ic.globHitProcessor.Process(result);
		if (result.info.sourceDamage == sourceHitDamage.weapon)
			result = ic.meleeHitProcessor.Process(result);
		result = target.hitProcessor.Process(result);

		result.critical = result.info.guaranteeCrit || ic.randomValue < result.info.critChance;
		if (result.critical)
		{
			result.damage *= result.info.critMult;
			result = ic.critRolled.Process(result);
		}
		result.damage *= ic.player.damageToMonstersMultiplier.value;
		return result;
	}
}
