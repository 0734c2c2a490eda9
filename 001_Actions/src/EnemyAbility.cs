/*
 * Base enemy ability: subclasses override Activate, and ApplyCoro wraps it with the default sound
 * and resets priorityFirstUsage. Forbidden combines enemy-count, HP and position restrictions, and
 * CastPriority lowers the score when other enemies are already casting something alike.
 * OnAbilityAdded binds the carrier and the optional activateCondition. Spread feeds hit damage
 * into an accumulator that interrupts the carrier once breakCoeffHp worth of damage has landed.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class EnemyAbility : Organism<Unit, InstanceController>, IEnemyPower
{
	public float basePriority;

	public int cooldown;

	public float delay;

	public bool casted;

	public bool missed;

	/// <summary>
	/// -1 marks no pending boost; a reached activateCondition raises it to 1, and the next
	/// ApplyCoro drops it back to -1.
	/// </summary>
	public float priorityFirstUsage = -1f;

	public float afterCastCooldown = 3f;

	public float interruptCooldown = 20f;

	public float startingCharge;

	/// <summary>
	/// Above zero the ability counts as breakable; Spread scales this by baseMobHp to set the
	/// interrupt damage threshold.
	/// </summary>
	public float breakCoeffHp;

	public float additionalPriority;

	public bool shout;

	public string previewId = string.Empty;

	public PositionRestriction castPositionRestriction;

	public EnemyCountRestriction restriction;

	public EnemyStateRestriction stateRestriction;

	public float castTime = 10f;

	public List<string> usedEffects = new List<string>();

	public List<string> usedSounds = new List<string>();

	public EnemyAbilityType type;

	public EnemyAbilityAttitude attitude;

	public List<string> exclusiveIds;

	public EnemyAbilityAttitude exclusiveAttitude = EnemyAbilityAttitude.None;

	public Cell<int> castTargetSlot = new Cell<int>(-1);

	[NotAChild]
	public AbilityCondition activateCondition;

	[NonSerialized]
	public ForwardAccumulator damageForwardAccumulator = new ForwardAccumulator();

	public bool hidden;

	public bool nonInterruptable;

	public EnemyCastStopConditions castStopConditions;

	[NonSerialized]
	private IDisposable conditionDispose;

	public EnemyAbilityClassEnum abilityClass;

	public float multiplier = 1f;

	[MsgPack.Serialization.MessagePackMember(0)]
	public string id
	{
		get;
		set;
	}

	[Newtonsoft.Json.JsonIgnore]
	public BaseLocalization localization
	{
		get
		{
			// Falls back to BaseLocalization.empty when no entry matches the id, so name and
			// description still read from an object.
			BaseLocalization baseLocalization = LocalizationManager.instance.monsterAbilities.Find((BaseLocalization val) => val.ID == this.id);
			return baseLocalization ?? BaseLocalization.empty;
		}
	}

	[MsgPack.Serialization.MessagePackMember(1)]
	public string icon
	{
		get;
		set;
	}

	[Newtonsoft.Json.JsonIgnore]
	public string name
	{
		get
		{
			return this.localization.GetValue("Title");
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public string description
	{
		get
		{
			return this.localization.GetValue("Description");
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public virtual string filledDescription
	{
		get
		{
			return Utils.ComposeDescription(this.description, this, 0f, 1f);
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public bool revealed
	{
		get;
		set;
	}

	public bool breakable
	{
		get
		{
			return this.breakCoeffHp > 0f;
		}
	}

	protected bool charged
	{
		get
		{
			return true;
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public virtual ICell<int> threatLevel
	{
		get
		{
			return new StaticCell<int>(0);
		}
	}

	public virtual float CastPriority(Unit e, InstanceController ic)
	{
		float castClasher = 0f;
		// Takes off 7 when every unit from EveryOneButNotThis is casting an ability of the same
		// attitude; if that set is empty, All is true and the 7 is still taken off.
		if (ic.enemies.EveryOneButNotThis(e).All((Unit en) => en.castingAbility.value != null && en.castingAbility.value.attitude == this.attitude))
		{
			castClasher -= 7f;
		}
		// Another 7 comes off when any living enemy is already casting this same non-Damage type,
		// so both penalties with additionalPriority 2 give -12.
		if (base.GetType() != typeof(EnemyAbilities.Damage) && ic.enemies.aliveEnemies.Where((Unit en) => en.castingAbility.value != null).Any((Unit en) => en.castingAbility.value.GetType() == base.GetType()))
		{
			castClasher -= 7f;
		}
		return castClasher + this.additionalPriority;
	}

	public void SoftInterrrupt()
	{
		// Until OnAbilityAdded sets the carrier, this only logs and returns.
		if (this.carrier == null)
		{
			this.root.root.logger.Log("ability is not initialized", false);
			return;
		}
		this.carrier.SoftInterrupt(false, false);
	}

	private bool EnemyCountRestr(InstanceController ic)
	{
		switch (this.restriction)
		{
		case EnemyCountRestriction.Any:
			return true;
		case EnemyCountRestriction.Alone:
			return ic.enemies.count == 1;
		case EnemyCountRestriction.NotAlone:
			return ic.enemies.count != 1;
		case EnemyCountRestriction.EmptySlot:
			return ic.enemies.HasFreeSlot();
		case EnemyCountRestriction.All:
			return ic.enemies.count == 3;
		default:
			return true;
		}
	}

	private bool HpRestr(Unit e)
	{
		switch (this.stateRestriction)
		{
		case EnemyStateRestriction.Damaged:
			// The thresholds are strict: at exactly 0.5 neither Damaged nor Healthy passes, while
			// 0.6 passes both Healthy and SlightlyDamaged.
			return e.hpRelative.value < 0.5f;
		case EnemyStateRestriction.Healthy:
			return e.hpRelative.value > 0.5f;
		case EnemyStateRestriction.DeathDoor:
			return e.hpRelative.value < 0.25f;
		case EnemyStateRestriction.SlightlyDamaged:
			return e.hpRelative.value < 0.75f;
		case EnemyStateRestriction.Stealthed:
			return e.HasEffect<EnemyAbilities.StealthEffect>();
		default:
			return true;
		}
	}

	private bool PositionRestr(Unit e)
	{
		switch (this.castPositionRestriction)
		{
		case PositionRestriction.Any:
			return true;
		case PositionRestriction.Front:
			return e.position.value == 0;
		case PositionRestriction.Back:
			return e.position.value != 0;
		default:
			return true;
		}
	}

	public virtual bool Forbidden(Unit e, InstanceController ic)
	{
		// Any failing restriction forbids the cast; subclasses either extend this through
		// base.Forbidden or replace it.
		return !this.EnemyCountRestr(ic) || !this.HpRestr(e) || !this.PositionRestr(e);
	}

	public virtual IEnumerator Activate(Unit e, InstanceController ic)
	{
		yield break;
	}

	public IEnumerator ApplyCoro(InstanceController ic, Unit e)
	{
		this.PlayDefaultSound();
		yield return new ActionProcess(this.Activate(e, ic), ic, false);
		// Clears the pending first-usage boost once the cast has run, so the boost applies to a
		// single cast.
		if (this.priorityFirstUsage >= 0f)
		{
			this.priorityFirstUsage = -1f;
		}
		yield break;
	}

	public override void Spread()
	{
		base.Spread();
		// E.g. breakCoeffHp 0.5 with baseMobHp 100 sets a 50-damage target; once pushed hit damage
		// fills it, the carrier is interrupted with Interrupt(10f, 100f).
		if (this.breakCoeffHp != 0f)
		{
			this.damageForwardAccumulator.target = this.breakCoeffHp * GameData.instance.battleDesign.baseMobHp;
			this.damageForwardAccumulator.Restart();
			this.collect = this.carrier.hitReceived.Listen(delegate(HitResult strike)
			{
				this.damageForwardAccumulator.Push(strike.damage);
			});
			this.collect = this.damageForwardAccumulator.filled.Listen(delegate
			{
				this.carrier.Interrupt(10f, 100f);
			});
		}
	}

	public virtual void OnAbilityAdded(Unit owner)
	{
		this.carrier = owner;
		// Disposing the previous condition binding keeps a re-added ability from stacking
		// listeners.
		if (this.conditionDispose != null)
		{
			this.conditionDispose.Dispose();
		}
		if (this.activateCondition != null)
		{
			this.activateCondition.Setup(this, owner.root);
			this.activateCondition.Spread();
			this.conditionDispose = this.activateCondition.reached.Bind(delegate(bool reached)
			{
				// priorityFirstUsage is raised only when it is not already positive, so a pending
				// boost is left as it is.
				if (reached && this.priorityFirstUsage <= 0f)
				{
					this.priorityFirstUsage = 1f;
				}
			});
		}
	}

	public void PlayDefaultSound()
	{
		// Only the first listed sound plays; an empty list stays silent.
		if (this.usedSounds.Count > 0)
		{
			SoundManager.PlayBattleSound(this.usedSounds.First<string>(), false);
		}
	}
}
