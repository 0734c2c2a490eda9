/*
 * Concrete ability stat types, each marked Serializable and built on AbilityStat, Damage,
 * AbilityPower, CompositeStat or AbilityParam. Each type supplies a display label through name,
 * which is either a fixed English string or a key looked up with Localization.GetLocale. Many of
 * them override ToString to format value. Fractions are multiplied by 100 and rounded to one
 * decimal with a percent sign, counts and flat amounts are cast to int, and a multiplier gets an x
 * prefix. A type that overrides neither member falls back to its base class. NativeLocation's text
 * also depends on a linked passive, owner.
 */
using UnityEngine;
using System;
namespace Stats
{
	/// <summary>
	/// Chance is the base for the other chance stats, which inherit this percent formatting.
	/// </summary>
	[Serializable]
	public class Chance : AbilityStat
	{
		public Chance ()
		{
		}

		public override string name {
			get {
				return "Chance";
			}
		}

		/// <summary>
		/// Treats value as a fraction. For example 0.125 gives 12.5 and prints "12.5%", and 0.3333
		/// rounds to "33.3%".
		/// </summary>
		public override string ToString ()
		{
			return Math.Round (value * 100f, 1) + "%";
		}
	}

	[Serializable]
	public class Power : AbilityStat
	{
		public Power ()
		{
		}

		public override string name {
			get {
				return "Power";
			}
		}

		public override string ToString ()
		{
			// Rounds to one decimal with no suffix, so 2.46 prints as "2.5".
			return Math.Round (value, 1).ToString ();
		}
	}

	[Serializable]
	public class ManaValue : AbilityStat
	{
		public ManaValue ()
		{
		}

		public override string name {
			get {
				return "Mana Value";
			}
		}

		public override string ToString ()
		{
			// The int cast truncates toward zero, so 3.9 prints as "3" and -1.5 as "-1".
			return ((int)value).ToString ();
		}
	}

	/// <summary>
	/// Only the label changes here. The text for value comes from Damage.
	/// </summary>
	[Serializable]
	public class TotalDotDamage : Damage
	{
		public TotalDotDamage ()
		{
		}

		public override string name {
			get {
				return "Dot Damage";
			}
		}
	}

	[Serializable]
	public class HealAmmount : AbilityStat
	{
		public HealAmmount ()
		{
		}

		public override string name {
			get {
				return "Heal";
			}
		}

		public override string ToString ()
		{
			// This is the same truncation as ManaValue, so a heal of 49.99 shows as "49".
			return ((int)value).ToString ();
		}
	}

	[Serializable]
	public class RepeatCount : AbilityStat
	{
		public RepeatCount()
		{
			
		}

		public override string ToString ()
		{
			// Fractional repeat counts are dropped: 2.7 prints as "2".
			return ((int)value).ToString ();
		}

		public override string name {
			get {
				return "Repeats";
			}
		}
	}

	/// <summary>
	/// EffectChance keeps Chance's percent text and repeats its fixed label.
	/// </summary>
	[Serializable]
	public class EffectChance : Chance
	{
		public EffectChance ()
		{
		}
		public override string name {
			get {
				return "Chance";
			}
		}
	}

	[Serializable]
	public class CritStrike : CompositeStat
	{
		public CritStrike ()
		{

		}
		public override string name {
			get {
				// The label is looked up again on every read of name and is not cached.
				return Localization.GetLocale ("cardInfo.crit",LocalizationDataType.ui);
			}
		}
	}

	/// <summary>
	/// CritChance prints as a percentage through Chance, for example 0.05 as "5%".
	/// </summary>
	[Serializable]
	public class CritChance : Chance
	{
		public CritChance ()
		{
		}
		public override string name {
			get {
				return "Critical Chance";
			}
		}
	}

	[Serializable]
	public class CritMultiplier : AbilityStat
	{
		public CritMultiplier ()
		{
		}

		public override string name {
			get {
				return "Critical Multiplier";
			}
		}

		public override string ToString ()
		{
			// The value is concatenated without rounding, so 1.5 prints as "x1.5" and 2 as "x2".
			// Separators follow the default float formatting.
			return "x" + value;
		}
	}

	[Serializable]
	public class MissChance : Chance
	{
		public MissChance ()
		{
		}

		public override string name {
			get {
				return "Miss Chance";
			}
		}
	}

	/// <summary>
	/// Because it derives from Chance, an amount stored here prints as a percentage: 0.2 shows as
	/// "20%".
	/// </summary>
	[Serializable]
	public class ShieldValue : Chance
	{
		public ShieldValue ()
		{
		}

		public override string name {
			get {
				return "Shield Amount";
			}
		}
	}

	/// <summary>
	/// IntervalBetweenAttack has no ToString override, so base formatting applies under the Attack
	/// Speed label.
	/// </summary>
	[Serializable]
	public class IntervalBetweenAttack : AbilityStat
	{
		public IntervalBetweenAttack ()
		{
		}

		public override string name {
			get {
				return "Attack Speed";
			}
		}
	}

	[Serializable]
	public class CritAdditional : AbilityStat
	{
		public CritAdditional ()
		{
		}

		public override string name {
			get {
				return "Extra Crit";
			}
		}

		public override string ToString ()
		{
			// Formats like Chance even though it is not derived from it: 0.15 prints as "15%".
			return Math.Round (value * 100f, 1) + "%";
		}
	}

	[Serializable]
	public class ChargeTime : AbilityStat
	{
		public ChargeTime ()
		{
		}

		public override string name {
			get {
				return Localization.GetLocale("cardInfo.timer",LocalizationDataType.ui);
			}
		}
	}

	/// <summary>
	/// UseAbilityTime overrides neither name nor ToString, so both come from AbilityStat.
	/// </summary>
	[Serializable]
	public class UseAbilityTime : AbilityStat
	{
		public UseAbilityTime ()
		{
		}
	}

	/// <summary>
	/// AttackCount and StrikeCount below both use the cardInfo.hits key, so they show the same
	/// label.
	/// </summary>
	[Serializable]
	public class AttackCount : AbilityStat
	{
		public AttackCount ()
		{
		}

		public override string name {
			get {
				return Localization.GetLocale("cardInfo.hits",LocalizationDataType.ui);
			}
		}
	}

	[Serializable]
	public class StrikeCount : AbilityStat
	{
		public StrikeCount ()
		{
		}

		public override string name {
			get {
				return Localization.GetLocale("cardInfo.hits",LocalizationDataType.ui);
			}
		}
	}

	[Serializable]
	public class Duration : AbilityStat
	{
		public Duration ()
		{
		}

		/// <summary>
		/// Passes the starting value to AbilityStat. Every duration subclass below forwards its own
		/// float constructor through here.
		/// </summary>
		public Duration (float val) : base (val)
		{
		}

		public override string name {
			get {
				return Localization.GetLocale("cardInfo.duration",LocalizationDataType.ui);
			}
		}
	}

	/// <summary>
	/// Each Duration subclass only changes the localization key. Values passed to it still go
	/// through Duration to AbilityStat.
	/// </summary>
	[Serializable]
	public class BurnDuration : Duration
	{
		public BurnDuration()
		{

		}

		public BurnDuration (float val) : base (val)
		{
		}
		public override string name {
			get {
				return Localization.GetLocale("cardInfo.burnDuration",LocalizationDataType.ui);
			}
		}
	}

	[Serializable]
	public class FreezeDuration : Duration
	{
		public FreezeDuration()
		{
			
		}

		public FreezeDuration (float val) : base (val)
		{
		}
		public override string name {
			get {
				return Localization.GetLocale("cardInfo.freezeDuration",LocalizationDataType.ui);
			}
		}
	}

	[Serializable]
	public class StunDuration : Duration
	{
		public StunDuration()
		{
			
		}

		public StunDuration (float val) : base (val)
		{
		}
		public override string name {
			get {
				return Localization.GetLocale("cardInfo.stunDuration", LocalizationDataType.ui);
			}
		}
	}

	[Serializable]
	public class TransformDuration : Duration
	{
		public TransformDuration()
		{
			
		}

		public TransformDuration (float val) : base (val)
		{
		}
		public override string name {
			get {
				return Localization.GetLocale("cardInfo.transformDuration",LocalizationDataType.ui);
			}
		}
	}

	[Serializable]
	public class AcidDuration : Duration
	{
		public AcidDuration()
		{

		}
		public AcidDuration (float val) : base (val)
		{
		}
		public override string name {
			get {
				return Localization.GetLocale("cardInfo.acidDuration",LocalizationDataType.ui);
			}
		}
	}

	/// <summary>
	/// StackCount inherits both its label and its formatting from AbilityStat.
	/// </summary>
	[Serializable]
	public class StackCount : AbilityStat
	{
		public StackCount()
		{

		}
	}

	/// <summary>
	/// Like the other AbilityPower subclasses in this file, FreezePower overrides only name.
	/// </summary>
	[Serializable]
	public class FreezePower : AbilityPower
	{
		public FreezePower()
		{
			
		}
		public override string name {
			get {
				return Localization.GetLocale("cardInfo.freezePower",LocalizationDataType.ui);
			}
		}
	}

	/// <summary>
	/// ProcChance carries IsChanceAbsolute, as FreezeChance does below, and still prints as a
	/// percentage through Chance.
	/// </summary>
	[Serializable]
	[IsChanceAbsolute]
	public class ProcChance : Chance
	{
		public ProcChance()
		{
			
		}
		public override string name {
			get {
				return Localization.GetLocale("cardInfo.stunDuration",LocalizationDataType.ui);
			}
		}

	}

	[Serializable]
	[IsChanceAbsolute]
	public class FreezeChance : Chance
	{
		public FreezeChance()
		{
			
		}
		public override string name {
			get {
				return Localization.GetLocale("cardInfo.freezeChance",LocalizationDataType.ui);
			}
		}
	}

	[Serializable]
	public class PurgePower : AbilityPower
	{
		public PurgePower ()
		{

		}

		public override string name {
			get {
				return Localization.GetLocale("cardInfo.purgePower",LocalizationDataType.ui);
			}
		}
	}

	[Serializable]
	public class TransformPower : AbilityPower
	{
		public TransformPower()
		{
			
		}
		public override string name {
			get {
				return Localization.GetLocale("cardInfo.transformPower",LocalizationDataType.ui);
			}
		}
	}

	[Serializable]
	public class BurnPower : AbilityPower
	{
		public BurnPower()
		{
			
		}
		public override string name {
			get {
				return Localization.GetLocale("cardInfo.burnPower",LocalizationDataType.ui);
			}
		}
	}

	[Serializable]
	public class InterruptPower : AbilityPower
	{
		public InterruptPower()
		{
			
		}
		public override string name {
			get {
				return Localization.GetLocale("cardInfo.stunPower",LocalizationDataType.ui);
			}
		}
	}

	[Serializable]
	public class SwapPower : AbilityPower
	{
		public SwapPower()
		{
			
		}
		public override string name {
			get {
				return Localization.GetLocale("cardInfo.swapPower",LocalizationDataType.ui);
			}
		}
	}

	[Serializable]
	public class BlockPower : AbilityPower
	{
		public BlockPower()
		{
			
		}
		public override string name {
			get {
				return Localization.GetLocale("cardInfo.blockPower",LocalizationDataType.ui);
			}
		}
	}

	/// <summary>
	/// DamageBuff has a localized label and no custom formatting.
	/// </summary>
	[Serializable]
	public class DamageBuff : AbilityStat
	{
		public DamageBuff()
		{
			
		}

		public override string name {
			get {
				return Localization.GetLocale("cardInfo.damageMultiply",LocalizationDataType.ui);
			}
		}
	}

	/// <summary>
	/// DamageMultiplied adds nothing to Damage. DamageOnFrozen builds on it.
	/// </summary>
	[Serializable]
	public class DamageMultiplied : Damage
	{
		public DamageMultiplied()
		{
			
		}


	}

	[Serializable]
	public class DamageOnFrozen : DamageMultiplied
	{
		public DamageOnFrozen()
		{
			
		}
		public override string name {
			get {
				return Localization.GetLocale("cardinfo.freezTargetDamage",LocalizationDataType.ui);
			}
		}
	}

	/// <summary>
	/// Unlike HealPercent and DamagePercent below, HealthPercent keeps the base formatting and does
	/// not print a percent.
	/// </summary>
	[Serializable]
	public class HealthPercent : AbilityStat
	{
		public HealthPercent()
		{
			
		}
		public override string name {
			get {
				return "Health Buff";
			}
		}
	}

	[Serializable]
	public class HealPercent : AbilityStat
	{
		public HealPercent()
		{
			
		}

		public override string name {
			get {
				return Localization.GetLocale ("cardInfo.healPercent",LocalizationDataType.ui);
			}
		}

		public override string ToString ()
		{
			// 0.15 prints as "15%".
			return Math.Round (value * 100f, 1) + "%";
		}
	}

	[Serializable]
	public class DamagePercent : AbilityStat
	{
		public DamagePercent()
		{
			
		}
		public override string name {
			get {
				return "Damage Buff";
			}
		}

		public override string ToString ()
		{
			// 0.25 prints as "25%".
			return Math.Round (value * 100f, 1) + "%";
		}
	}

	/// <summary>
	/// TimeConsume inherits both members from AbilityStat.
	/// </summary>
	[Serializable]
	public class TimeConsume : AbilityStat
	{
		public TimeConsume()
		{
			
		}
	}

	/// <summary>
	/// TargetType holds an AbilityTarget value instead of a number. Both its label and its value
	/// text are localized.
	/// </summary>
	[Serializable]
	public class TargetType : AbilityParam<AbilityTarget>
	{
		public TargetType()
		{
			
		}
		public override string name {
			get {
				return Localization.GetLocale("cardInfo.target",LocalizationDataType.ui);
			}
		}

		public override string ToString ()
		{
			// The key is built from the lowercased enum member name, so a member named Foo looks
			// up "cardInfo.target.foo".
			return Localization.GetLocale("cardInfo.target." + value.ToString().ToLower(), LocalizationDataType.ui);
		}
	}

	[Serializable]
	public class DamageReduction : AbilityStat
	{
		public DamageReduction()
		{
			
		}
		public override string name {
			get {
				return Localization.GetLocale("cardInfo.damageReduction",LocalizationDataType.ui);
			}
		}

		public override string ToString ()
		{
			// 0.3 prints as "30%".
			return Math.Round (value * 100f, 1) + "%";
		}
	}

	[Serializable]
	public class DamageReductionBonus : AbilityStat
	{
		public DamageReductionBonus()
		{
			
		}
		public override string name {
			get {
				return "Decrease Incoming Damage";
			}
		}

		public override string ToString ()
		{
			// This uses the same percent formatting, so 0.1 prints as "10%".
			return Math.Round (value * 100f, 1) + "%";
		}
	}

	[Serializable]
	public class DamageAdditional : AbilityStat
	{
		public DamageAdditional()
		{
			
		}
		public override string name {
			get {
				return "Bonus Damage";
			}
		}

		public override string ToString ()
		{
			// Rounds to one decimal with no suffix: 12.34 prints as "12.3".
			return Math.Round (value, 1).ToString();
		}
	}

	/// <summary>
	/// Because it derives from Power, this stat shows its value rounded to one decimal.
	/// </summary>
	[Serializable]
	public class ElectrifyPower : Power
	{
		public ElectrifyPower()
		{
			
		}

		public override string name {
			get {
				return "Electrify";
			}
		}
	}

	/// <summary>
	/// ProcInterval keeps the base formatting under a fixed English label.
	/// </summary>
	[Serializable]
	public class ProcInterval : AbilityStat
	{
		public ProcInterval()
		{
			
		}
		public override string name {
			get {
				return "Proc Interval";
			}
		}
	}

	[Serializable]
	public class TotalDamage : Damage
	{
		public TotalDamage()
		{
			
		}

		public override string name {
			get {
				return Localization.GetLocale("cardInfo.damage",LocalizationDataType.ui);
			}
		}

		public override string ToString ()
		{
			// Truncates toward zero, so 99.7 prints as "99".
			return ((int)value).ToString ();
		}
	}

	/// <summary>
	/// FrontAimDamage is sealed and truncates its value to an int, the same as RearAimDamage.
	/// </summary>
	[Serializable]
	public sealed class FrontAimDamage : Damage
	{
		public FrontAimDamage ()
		{

		}
				
		public override string name {
			get {
				return Localization.GetLocale("cardInfo.frontAimDamage",LocalizationDataType.ui);
			}
		}

		public override string ToString ()
		{
			return ((int)value).ToString ();
		}
	}

	[Serializable]
	public sealed class RearAimDamage : Damage
	{
		public RearAimDamage ()
		{

		}

		public override string name {
			get {
				return Localization.GetLocale("cardInfo.rearAimDamage",LocalizationDataType.ui);
			}
		}

		public override string ToString ()
		{
			return ((int)value).ToString ();
		}
	}

	/// <summary>
	/// DamagePerTarget and DamagePerHit below both drop the fractional part when printed.
	/// </summary>
	[Serializable]
	public class DamagePerTarget : Damage
	{
		public DamagePerTarget()
		{
			
		}
		public override string name {
			get {
				return Localization.GetLocale("cardInfo.damagePerTarget",LocalizationDataType.ui);
			}
		}

		public override string ToString ()
		{
			return ((int)value).ToString ();
		}
	}

	[Serializable]
	public class DamagePerHit : Damage
	{
		public DamagePerHit()
		{
			
		}

		public override string name {
			get {
				return Localization.GetLocale("cardInfo.damagePerHit",LocalizationDataType.ui);
			}
		}
		
		public override string ToString ()
		{
			return ((int)value).ToString ();
		}
	}

	/// <summary>
	/// DynamicPassiveStat is the base for stats whose text needs the passive that owns them.
	/// </summary>
	[Serializable]
	public class DynamicPassiveStat : AbilityStat
	{
		/// <summary>
		/// Serialization skips owner, so after deserialization it is null until it is assigned
		/// again.
		/// </summary>
		[NonSerialized] public Passive owner;
		
		public DynamicPassiveStat()
		{
			
		}
	}
	
	[Serializable]
	public class DamageFirst : Damage
	{
		public DamageFirst()
		{
			
		}

		public override string name {
			get {
				return Localization.GetLocale("cardInfo.damageFirst",LocalizationDataType.ui);
			}
		}
	}
	
	[Serializable]
	public class PetPower : AbilityPower
	{
		public PetPower()
		{
			
		}

		public override string name {
			get {
				return Localization.GetLocale("cardInfo.petPower",LocalizationDataType.ui);
			}
		}
	}

	[Serializable]
	public class NativeLocation : DynamicPassiveStat
	{
		public NativeLocation()
		{
			
		}
		
		public override string name {
			get {
				return Localization.GetLocale("cardInfo.nativeLocation",LocalizationDataType.ui);
			}
		}
		
		/// <summary>
		/// owner must be set before this runs. Its cardColor is converted to a location, and the
		/// lowercased name of that location forms a "map." key looked up in the nodes data set, not
		/// the ui one.
		/// </summary>
		public override string ToString ()
		{
			return Localization.GetLocale("map." + Utils.ConvertCollorToLocation(owner.cardColor).ToString().ToLower(),
                LocalizationDataType.nodes);
		}
	}
	
	/// <summary>
	/// DamageBurn and the Damage subclasses after it change only the localized label.
	/// </summary>
	[Serializable]
	public class DamageBurn : Damage
	{
		public DamageBurn()
		{
			
		}

		public override string name {
			get {
				return Localization.GetLocale("cardInfo.damageBurn",LocalizationDataType.ui);
			}
		}
	}
	
	[Serializable]
	public class FreezeDamage : Damage
	{
		public FreezeDamage()
		{
			
		}

		public override string name {
			get {
				return Localization.GetLocale("cardInfo.freezeDamage",LocalizationDataType.ui);
			}
		}
	}
	
	[Serializable]
	public class DamageBack : Damage
	{
		public DamageBack()
		{
			
		}

		public override string name {
			get {
				return Localization.GetLocale("cardInfo.damageBack",LocalizationDataType.ui);
			}
		}
	}
	
	[Serializable]
	public class DamageLowCost : Damage
	{
		public DamageLowCost()
		{
			
		}

		public override string name {
			get {
				return Localization.GetLocale("cardInfo.damageLowCost",LocalizationDataType.ui);
			}
		}
	}
	
	[Serializable]
	public class DamageFreezePerSec : Damage
	{
		public DamageFreezePerSec()
		{
			
		}

		public override string name {
			get {
				return Localization.GetLocale("cardInfo.freezDamagePerSec",LocalizationDataType.ui);
			}
		}
	}

	/// <summary>
	/// DamageFreeze uses the same cardInfo.freezeDamage key as FreezeDamage, so both show the same
	/// label.
	/// </summary>
	[Serializable]
	public class DamageFreeze : Damage
	{
		public DamageFreeze()
		{
			
		}
		public override string name {
			get {
				return Localization.GetLocale("cardInfo.freezeDamage",LocalizationDataType.ui);
			}
		}
	}
	
	[Serializable]
	public class RiposteDamage : Damage
	{
		public RiposteDamage()
		{
			
		}
		public override string name {
			get {
				return Localization.GetLocale("cardInfo.damageRiposte",LocalizationDataType.ui);
			}
		}
	}
	
	[Serializable]
	public class DamageDefenders : Damage
	{
		public DamageDefenders()
		{
			
		}
		public override string name {
			get {
				return Localization.GetLocale("cardInfo.damageDefenders",LocalizationDataType.ui);
			}
		}
	}

	/// <summary>
	/// DamageRandom keeps Damage's formatting and adds only its own label key.
	/// </summary>
	[Serializable]
	public class DamageRandom : Damage
	{
		public DamageRandom()
		{
			
		}
		public override string name {
			get {
				return Localization.GetLocale("cardInfo.damageRandom",LocalizationDataType.ui);
			}
		}
	}
}
