/*
 * Enemy combat unit: it keeps hp, shield, charge and effect state in reactive cells, and routes
 * damage, control effects and ability casting. WakeUp must run before the unit is used. It clones
 * the abilities from mi, adds random extra abilities, and binds hp to the death command, hp to
 * maxHp, hits to lastHitReceived, and stop conditions to cast cancelling. A cast moves through
 * StartAbilityCharge, then PushCharge, then ActivateAbility, which queues a MobAbility command
 * through Do and then resets through ClearAbility. The file also holds WeaponAbility, which
 * strikes on alternating sides, and ThorHammer, which turns every procInterval-th strike into a
 * hit on all targets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using MsgPack.Serialization;
using System.Collections;

[Serializable]
public class Unit : Organism<EnemyController, InstanceController>
{
	public MonsterInformation mi; //монстр
	public EnemyType type;
	/// <summary>
	/// Null until hpRelative is first read; it is then built once and cached.
	/// </summary>
	private ICell<float> hpRelative_;
	public Cell<float> hp = new Cell<float>();
	public MultiplicativeSubstance maxHp = new MultiplicativeSubstance();
	/// <summary>
	/// Starts at -1; moved exposes its updates.
	/// </summary>
	public Cell<int> position = new IntCell(-1);
	[NonSerialized]
	public bool showPlayerHit = true;

	#region armory
	/// <summary>
	/// Created in WakeUp, so it is null before that, and canCast and Interrupt depend on it.
	/// </summary>
	public ForwardAccumulator afterCastCooldown;
	public EmptyStream TimeToAtack = new EmptyStream();
	#endregion armory
	// armory - хранит только общие атаки вроде seal
	#region good armory
	public List<EnemyAbility> abilities;
	#endregion good armory

	#region charge
	public Cell<float> charge = new Cell<float>();
	/// <summary>
	/// Starts at 12, but StartAbilityCharge overwrites the base with the ability's cast time and
	/// ClearAbility resets it to 1.
	/// </summary>
	public AdditiveSubstance chargeTarget = new AdditiveSubstance(12);
	public BioCell<EnemyAbility> castingAbility = new BioCell<EnemyAbility>();
	public Stream<EnemyEffect> effectWasActivated = new Stream<EnemyEffect>();
	/// <summary>
	/// Flags sent here are ANDed with the casting ability's castStopConditions in WakeUp, and any
	/// shared bit cancels the cast.
	/// </summary>
	public Stream<EnemyCastStopConditions> castStopConditions = new Stream<EnemyCastStopConditions>();
	//Общий множитель скорости заряда (благословения и тд)
	public MultiplicativeSubstance chargeMultiplier = new MultiplicativeSubstance();
	public AdditiveSubstance offensePriority = new AdditiveSubstance();
	#endregion charge

	#region defence
	public BioProcessor<HitResult> hitProcessor = new BioProcessor<HitResult>();
	public Stream<HitResult> hitReceived = new Stream<HitResult>();

	public HitResult lastHitReceived = new HitResult();

	public OrSubstance stunned = new OrSubstance();
	#endregion defence

	#region effects
	public BioCollection<EnemyEffect> passives = new BioCollection<EnemyEffect>();
	public BioCollection<EnemyEffect> effects = new BioCollection<EnemyEffect>();
	#endregion effects

	#region missing
	//Шанс монстра промазать мимо игрока
	public AdditiveSubstance missChance = new AdditiveSubstance();
	public EmptyStream missed = new EmptyStream();
	#endregion missing

	#region interruption
	public EmptyStream interrupted = new EmptyStream();
	#endregion interruption

	#region shield
	public Cell<float> shieldCount = new Cell<float>();
	#endregion shield

	#region studenting buffs
	public AdditiveSubstance effectResist = new AdditiveSubstance();
	public SubstanceCollection<string> effectsImmunity = new SubstanceCollection<string>();
	#endregion studenting buffs

	#region Scale
	public MultiplicativeSubstance scaleModifier = new MultiplicativeSubstance();
	#endregion

	#region Output damage modifier
	public MultiplicativeSubstance outcomeDamageBoost = new MultiplicativeSubstance();
	#endregion

	#region death
	public EmptyStream preDead = new EmptyStream();
	public Stream<bool> dead = new Stream<bool>();
	#endregion

	#region lazyness
	public ICell<float> hpRelative
	{
		get
		{
			// Example: hp 30 and maxHp 120 give 0.25.
			return hpRelative_ ?? (hpRelative_ = hp.Merge(maxHp, (h, mh) => h / mh));
		}
	}
	#endregion

	#region deprecated
	public bool isHpCritical { get { return hp.value < 1; } }
	public IStream<int> moved{ get { return position.updates; } }
	public bool charging{ get { return castingAbility.value != null; } }
	/// <summary>
	/// The comparison is strict, so a charge equal to the target does not count as charged.
	/// </summary>
	public bool charged{ get { return charge.value > chargeTarget.value; } }
	public bool isCasting{ get { return charging; } }
	public ICell<float> absoluteChargeProgress
	{
		// Yields 0 when the target is 0 instead of dividing; charge 6 of target 12 gives 0.5. Each
		// read calls SelectMany again.
		get{ return charge.SelectMany(c => chargeTarget, (c, t) => t != 0 ? c / t : 0); }
	}
	public bool isDead { get { return hp.value < 1; } }
	public bool canCast
	{
		get
		{
			// Relies on the abilities list built in WakeUp; if every ability is forbidden, or
			// there are none, the unit cannot cast.
			return !afterCastCooldown.active.value && !stunned.value && abilities.Any(val => !val.Forbidden(this, root));
		}
	}
	#endregion


	#region armory
	bool firstCast = true;
	public override void WakeUp()
	{
		// The cooldown length defaults to half the average monster attack time, and it advances
		// with root.monsterDt.
		afterCastCooldown = new ForwardAccumulator(root.monsterDt, GarbageConstants.avgTimeForMonsterAttack / 2);
		abilities = new List<EnemyAbility> ();
		mi.activeAbilities.ForEach (val => {
			// Each template from mi is cloned, so per-unit ability state is not written into the
			// shared list.
			var clone = Utils.Clone (val);
			abilities.Add (clone);
			clone.OnAbilityAdded (this);
		});
		// Extra random abilities share the attitude of the first ability, or Support when the unit
		// has none.
		var prior = abilities.FirstOrDefault();
		var attitude = prior != null ? prior.attitude : EnemyAbilityAttitude.Support;
		// Adds mobAdditionalSkill abilities whose ids the unit lacks; these are the GameData
		// instances, added without Clone or OnAbilityAdded.
		for (var i = 0; i < root.player.mobAdditionalSkill.value; i++) {
			var abil = GameData.instance.enemyAbilities
				.Where(ability => ability.attitude == attitude)
				.Where(ability => abilities.All(enemyAbility => enemyAbility.id != ability.id))
				.RandomElement (root.random);
			abilities.Add(abil);
		}
		collect = hp.Bind(
			val =>
			{
				// Any hp value below 1 fires preDead and then queues the death command, so
				// fractional hp under 1 counts as dead, matching isDead.
				if (val < 1)
				{
					preDead.Send();
					root.PushCommand(mi.death.Create(this));
				}
			}
		);
		collect = maxHp.Bind(
			(mh) =>
			{
				// Lowering maxHp pulls hp down to the new maximum; raising it leaves hp unchanged.
				if (hp.value >= mh)
					hp.value = mh;
			}
		);
		collect = hitReceived.Listen(val => {
			lastHitReceived = val;
		});
			
		collect = castStopConditions.Listen(
			(conditions) => 
			{
				// Bitwise test: ability conditions 0b0110 and sent conditions 0b0100 share a bit,
				// so the cast is cleared with the broken-condition cooldown.
				if(castingAbility.value != null && ((int)castingAbility.value.castStopConditions & (int)conditions) > 0)
				{
					ClearAbility(true);
				}
			}
		);

		// Announces each non-null cast start to root; clearing the cast to null sends nothing.
		collect = castingAbility.Where(val => val != null).Listen(val => root.startCastingEnemyAbility.Send(castingAbility.value));

        base.WakeUp ();
	}

	public override void Spread()
	{
		base.Spread();
		effectResist.Affect(this, mi.resist);
	}


	//Функция щита
	public void Shield(float count)
	{
		// Negative counts drain the shield, which stops at zero; for example, 5 plus -8 gives 0.
		shieldCount.value = Math.Max(shieldCount.value + count, 0);
	}

	/// <summary>
	/// True until the ticks passed to PushCharge sum to something other than zero.
	/// </summary>
	public bool battleStartState { get { return totalPushed == 0; } }
	float totalPushed;
	public void PushCharge(float ticks)
	{
		// Counted even when the unit is not casting or is stunned, so battleStartState turns false
		// on the first tick.
		totalPushed += ticks;
		if(!charging)
			return;
		// Stun blocks only positive ticks, so negative ticks still drain charge.
		if(ticks > 0f && stunned.value)
			return;
		// Example: 1 tick, chargeMultiplier 1, cast speed 1, percent-hp factor 0.5 and hp 50 of
		// 100 give 1 * (1 + 0.5 * 0.5) = 1.25 charge.
		charge.value += ticks * chargeMultiplier.value * root.player.mobCastSpeedMultiplier.value * (1 + root.player.mobCastSpeedMultiplierByPercentHp.value * (maxHp.value - hp.value) / maxHp.value);
	}

	public void GiveAbility(string id)
	{
		var ability =  
			GameData.instance.enemyAbilities
				.FirstOrDefault(a => a.id == id)
				.Clone();
			
		abilities.Add(ability);
		ability.OnAbilityAdded(this);
		// Also written into mi.activeAbilities, so a later WakeUp from the same information clones
		// it as well.
		mi.activeAbilities.Add(ability);
		root.root.logger.Log("Added abil:" +mi.id + "  " + id +" ic.tickCount " +root.tickCount);
	}

	public bool ApplyDot(DotEffect eff, float damage, float duration, float critChance, float critMultiplier)
	{
		// Fire dots, subclasses such as Sneacky included, are blocked by AntiFire, active or
		// passive; the passive check here also matches subclasses of AntiFire.
		if (this.HasEffect<FullInvulnerability>() || eff is Fire && (this.HasEffect<AntiFire>() || this.HasPassiveEffect<AntiFire>(false)))
		{
			eff.ToSleep();
			root.root.logger.Log("Apply dot to unit:" +mi.id + " immunitet");
			root.view.ShowImmuneEffect (1, position.value);
			return false;
		}
		eff.duration = duration;
		// Power is set very high so the level check in PushEffect passes for any monster level up
		// to this value.
		eff.power = 999999;
		// Damage is spread per second; for example, 30 over 5 seconds gives dps 6.
		eff.dps = damage / duration;
		eff.critChance = critChance;
		eff.critMultiplier = critMultiplier;
		root.enemyDotEffectPrepare.Send(eff);
		PushEffect(eff);
		root.root.logger.Log("Apply dot to unit:" +mi.id + " dotType " + eff.GetType().FullName + " damage:" + damage + " duration:" + duration +" ic.tickCount=" + root.tickCount);
		return true;
	}

	public void Freeze(float seconds, float power, float chance)
	{
		var success = true;
		var immune = this.HasEffect<FullInvulnerability>()
					 || this.HasEffect<AntiFreeze>() || this.HasPassiveEffect<AntiFreeze>()
					 || mi.Immunity.Contains(MonsterImmunity.Freeze);
		// chance is a fraction from 0 to 1, and a roll above it fails. Immunity shows its
		// indicator even on a failed roll, while a plain miss shows nothing.
		if(root.RandomRange(0f, 1f) > chance)
			success = false;
		if(success && !immune)
			PushEffect(root.NewEnemyEffect<Freeze>(seconds, power));
		else if(immune)
			root.view.ShowImmuneEffect(1, position.value);
	}

	public void Interrupt(float duration = 10, float power = 100)
	{
		// Hard immunities show the indicator without using up anything.
		if (this.HasEffect<FullInvulnerability>() || root.player.noStun.value || mi.Immunity.Contains(MonsterImmunity.Stun))
		{
			root.view.ShowImmuneEffect(1, position.value);
			return;
		}
		if (this.HasEffect<AntiStun>())
		{
			var anti =
				effects.First(val => val.GetType() == typeof(AntiStun));
			// An active AntiStun absorbs one interrupt by going to sleep; active effects are
			// checked before passives.
			anti.ToSleep();
			root.view.ShowImmuneEffect(1, position.value);
			return;
		}	
		if (this.HasPassiveEffect<AntiStun>())
		{
			var anti =
				passives.First(val => val.GetType() == typeof(AntiStun));
			anti.ToSleep();
			root.view.ShowImmuneEffect(1, position.value);
			return;
		}
		if (IsResisted(power))
			return;

		// Casual units lose the cast at once. Minibosses and bosses lose half or 0.3 of the charge
		// target, and they lose the cast only if charge falls below zero; a boss at charge 2 of
		// target 10 ends at 2 - 3 = -1, so its cast is cleared.
		switch(mi.monsterType)
		{
		case MonsterType.Casual:
			ClearAbility(true);
			// Overrides the one-second target that ClearAbility(true) just set, so the pause
			// equals the stun duration.
			afterCastCooldown.target = duration;
			afterCastCooldown.Restart();
			break;
		case MonsterType.Miniboss:
			charge.value -= chargeTarget.value * 0.5f;
			if(charge.value < 0)
			{
				castingAbility.value = null;
				ClearAbility(true);
				afterCastCooldown.target = duration;
				afterCastCooldown.Restart();
			}
			break;
		case MonsterType.Boss:
			charge.value -= chargeTarget.value * 0.3f;
			if(charge.value < 0)
			{
				castingAbility.value = null;
				ClearAbility(true);
				afterCastCooldown.target = duration;
				afterCastCooldown.Restart();
			}
			break;
		}
		// The stun is forced, which skips the resist check in PushEffect, and it is applied for
		// every monster type, including those that kept their cast.
		PushEffect(root.NewEnemyEffect<Stun>(duration, 99999), true);
	}

	public void SoftInterrupt(bool anim = false, bool duration = false)
	{
		if(castingAbility.value != null)
		{
			// The duration flag picks a one-second cooldown instead of the ability's own; nothing
			// happens when no cast is in progress.
			afterCastCooldown.target = duration ? 1 : castingAbility.value.afterCastCooldown;
			afterCastCooldown.Restart();
			ClearAbility(anim);
		}
	}

	#endregion armory
	#region good defence

    public void DealDamage(HitResult strike)
    {
        var damage = strike.damage;
        // The shield soaks damage first; antiShields doubles only the cost charged to the shield.
        if (shieldCount.value > 0 && strike.damage > 0)
        {
            var attackByShieldDamage = strike.damage * (strike.info.antiShields ? 2 : 1);
            // Example: shield 10 and a hit of 4 with antiShields cost 8, leaving 2 shield and no
            // hp loss. Shield 10 and a hit of 6 with antiShields cost 12, so the shield breaks and
            // hp takes 6 - 10, clamped to 0.
            if (shieldCount.value > attackByShieldDamage)
            {
                shieldCount.value = shieldCount.value - attackByShieldDamage;
                damage = 0;
            }
            else
            {
                damage = Math.Max(damage - shieldCount.value, 0);
                shieldCount.value = 0;
            }
        }
        // hp is untouched for zero damage, but hitReceived fires for every strike, absorbed ones
        // included.
        if (Math.Abs(damage) >= float.Epsilon)
        {
            ChangeHp(-damage);
            root.root.logger.Log("damage on unit:" + damage  + " result hp:" + hp.value);
        }
        hitReceived.Send(strike);
    }

	public void ChangeHp(float value)
	{
		var oldHp = hp.value;
		// Clamped to the range 0 to maxHp, so healing never exceeds the maximum; the hp binding
		// from WakeUp then reacts to the new value.
		hp.value = MathUtil.Clamp(hp.value + value, 0, maxHp.value);
		root.root.logger.Log ("enemy change hp from " + oldHp+ " to " + hp.value + " diff " + value + " " +mi.id);
	}
	/// <summary>
	/// Проверка на наличие в effects объекта с таким же классом. Если есть, то добавляем длительность этого найденного объекта.
	/// Если нет - добавляем новый эффект. В этом случае необходимо освободить его из пула.
	/// </summary>
	public void PushEffect(EnemyEffect effect, bool force = false)
	{
		// An effect whose ToString matches a MonsterImmunity name is blocked when the monster has
		// that immunity.
		if(Enum.IsDefined(typeof(MonsterImmunity), effect.ToString()))
		{
			var immunity = (MonsterImmunity)Enum.Parse(typeof(MonsterImmunity), effect.ToString());
			if (mi.Immunity.Contains(immunity))
			{
				root.view.ShowImmuneEffect(1, position.value);
				return;
			}
		}
		// Ids in effectsImmunity are rejected silently, without the immune indicator.
		if(effectsImmunity.value.Data.Contains(effect.id))
			return;
		// Only negative effects can be resisted, and force skips this check.
		if (!force && !effect.isPositive && IsResisted(effect.power, effect.collor))
			return;

		// No effect lands on a unit whose death command is already queued.
		if (root.commandsQueue.Any(val => val is Actions.EnemyDeath && ((Actions.EnemyDeath)val).subject == this))
			return;
		
		// -1 means unlimited. The count is compared with <=, so with maxDublicates 2 a third copy
		// is still added and a fourth merges into the first existing one.
		if (effect.maxDublicates == -1 || effects.Count(val => val.GetType() == effect.GetType()) <= effect.maxDublicates)
		{
			effects.Add(effect);
			root.appliedEnemyEffect.Send(effect);
		}
		else
			effects.First(val => val.GetType() == effect.GetType()).MergeWith(effect);
	}

	public void PurgeNotVisual(float power, float chance)
	{
		// chance is compared against a 0 to 101 roll here, unlike the 0 to 1 scale in Freeze.
		if (root.RandomRange(0, 101) > chance)
			return;
		if (IsResisted(power))
			return;

		EnemyEffect eff = null;
		// Removes purgeable positive effects one per pass until none remain, sending a Purge
		// action for each.
		while(effects.Count > 0 && (eff = effects.FirstOrDefault(val => val.canBePurged && val.isPositive)) != null)
		{
			effects.Remove(eff);
			root.specialActions.Send("Purge");
		}
	}

	public void Purge(float power, float chance)
	{
		// Unlike PurgeNotVisual, this checks AntiPurge and Dispel immunity, and it shows the
		// dispel view even when nothing was removed.
		if (this.HasEffect<AntiPurge>() || this.HasPassiveEffect<AntiPurge>() || mi.Immunity.Contains(MonsterImmunity.Dispel))
		{
			root.view.ShowImmuneEffect(1, position.value);
			return;
		}
		if (root.RandomRange(0, 101) > chance || IsResisted(power))
			return;
		EnemyEffect eff = null;
		while(effects.Count > 0 && (eff = effects.FirstOrDefault(val => val.canBePurged && val.isPositive)) != null)
		{
			effects.Remove(eff);
			root.specialActions.Send("Purge");
        }
		root.view.ApplyEffectToSlot ("dispel", position.value, ui: false, lifetime: 1.4f);
	}

	public bool PurgeRandomEffect()
	{
		EnemyEffect eff = null;
		if(effects.Count > 0)
		{
			// Takes the first purgeable positive effect in collection order, and returns true only
			// when one was removed.
			if((eff = effects.FirstOrDefault(val => val.canBePurged && val.isPositive)) != null)
			{
				effects.Remove(eff);
				root.view.ApplyEffectToEnemy ("dispel", position.value, lifeTime: 1.4f);
				return true;
			}
		}
		return false;
	}

	public void Clean()
	{
		EnemyEffect eff = null;
		// Strips purgeable negative effects, with no chance or resist check.
		while(effects.Count > 0 && (eff = effects.FirstOrDefault(val => val.canBePurged && !val.isPositive)) != null)
		{
			effects.Remove(eff);
		}
	}

	public void RemoveEffectOfType<T>() where T : EnemyEffect
	{
		EnemyEffect eff = null;
		while(effects.Count > 0 && (eff = effects.FirstOrDefault(val => val.GetType() == typeof(T))) != null)
		{
			effects.Remove(eff);
		}
	}
		
	public void PushPassive(EnemyEffect effect)
	{
		// Only one passive per exact type is kept; later ones are dropped, not merged.
		if (passives.Any(e => e.GetType() == effect.GetType()))
			return;
		passives.Add(effect);
	}

	public bool TrySwap(int pos, float power = 99999)
	{
		// Any blocker fails the swap, and active SwapBlockerEffects are told through wasResisted.
		if (IsResisted(power) || this.HasEffect<SwapBlockerEffect>()
			|| this.HasEffect<EnemyAbilities.StealthEffect>() || mi.Immunity.Contains(MonsterImmunity.Swap))
		{
			effects.OfType<SwapBlockerEffect>().ForEach(effect => effect.wasResisted.Send());
			return false;
		}
		return true;
	}

	/// <summary>
	/// Проверяет наличие определенного типа эффекта у монстра
	/// </summary>
	public bool HasEffect<TEffectType>()
	{
		// Matches subclasses, unlike GetEffect and the hardType passive check, which need the
		// exact type.
		return effects.Any(e => (object)e is TEffectType);
	}

	public bool HasPassiveEffect<TEffectType>(bool hardType = true)
	{
		return hardType ? passives.Any(e => e.GetType() == typeof(TEffectType)) : passives.Any(e => (object)e is TEffectType);
	}

	public T GetEffect<T>() where T : EnemyEffect
	{
		// Returns null when no effect of exactly type T exists.
		return (T) effects.FirstOrDefault(e => e.GetType() == typeof(T));
	}

	public virtual void PushAuraEffect(EnemyEffect effect, bool includeSelf = false)
	{
		// Each other enemy gets its own clone as a passive, and those clones are put to sleep when
		// this unit falls asleep.
		IEnumerable<Unit> enemies = root.enemies.EveryOneButNotThis(this);
		foreach (var enemy in enemies)
		{
			var clone = effect.Clone();
			enemy.PushPassive(clone);
			fellAsleep.Listen(() => { if(clone != null) clone.ToSleep(); });
		}
	}
	#endregion defence
	#region good charge

	public void StartAbilityCharge(EnemyAbility abil)
	{
		if(abil != null)
		{
			chargeTarget.baseValue = abil.castTime;
			// Only the unit's first cast starts from the ability's startingCharge; later casts
			// start from zero.
			charge.value = firstCast ? abil.startingCharge : 0;
			castingAbility.value = abil;
			firstCast = false;
		}
	}

	public float ProcessedPriority(EnemyAbility abil)
	{
		// A non-negative priorityFirstUsage replaces basePriority, and offensePriority raises only
		// non-Support abilities; base 5 with offense 2 gives 7 for an attack and 5 for a support.
		var basePriority = abil.priorityFirstUsage >= 0 ? abil.priorityFirstUsage : abil.basePriority;
		return abil.attitude == EnemyAbilityAttitude.Support ? basePriority : basePriority + offensePriority.value;
	}
	public IEnumerable<EnemyAbility> GetAvailableAbilities()
	{
		var available = abilities
			.Where(val => !val.Forbidden(this, root))
			.OrderByDescending(ProcessedPriority);
		// When every ability is forbidden, it falls back to the first ability, wrapped by Lift.
		return 
			available.Any() ? available : 
			abilities.FirstOrDefault().Lift();
	}

	private bool IsTutorAbilityCasted()
	{
		// True when TryTouchTrigger returns true for any entry; each predicate tests the current
		// cast and also requires that no PhaseAction is executing.
		return tutorChecks.Any(tutorCheck => 
			root.root.tutorialCustomTrigger.TryTouchTrigger( 
				tutorCheck.Key,
				() => tutorCheck.Value(castingAbility.value) && 
					root.executingCurrently.Count(val => val.Item2 is Actions.PhaseAction) == 0) );
	}

	private readonly Dictionary<string, Func<EnemyAbility, bool>> tutorChecks = new Dictionary<string, Func<EnemyAbility, bool>>
	{
		{"SiegeDlg",  val=> val is EnemyAbilities.Siege}, 
		{"FirstDamageTaken",  val=> val is EnemyAbilities.Damage}, 
		{"SecondDamageTaken",  val=> val.id == "NewDamageTutorial"}, 
		{"FirstHeal", val=> val is EnemyAbilities.Heal}, 
		{"PlantEvolve", val=> val is EnemyAbilities.Evolve},
		{"InvulnerabilityExplain", val=> val is EnemyAbilities.GiveInvulnerability},
	};

	public void ActivateAbility()
	{
		// A tutorial hit leaves the cast and charge in place, and TimeToAtack is not sent.
		if(IsTutorAbilityCasted())
			return;
		// TimeToAtack fires even when nothing is being cast.
		TimeToAtack.Send();
		if(castingAbility.value == null)
			return;
		root.root.logger.Log("ActivateAbility unit:"+ mi.id + " abilityType " + castingAbility.value.id+" ic.tickCount=" + root.tickCount);
		// Do only queues the command, so clearing the cast right after does not cancel it.
		Do(castingAbility.value);
		ClearAbility();
	}
	public EmptyStream castConditionBrokenStream = new EmptyStream();
	public void ClearAbility(bool castConditionBroken = false)
	{
		// Resets to idle with no cast, zero charge and target 1; a broken condition also adds a
		// one-second cooldown, which Interrupt may override.
		castingAbility.value = null;
		charge.value = 0;
		chargeTarget.baseValue = 1;
		if(castConditionBroken)
		{
			afterCastCooldown.target = 1;
			afterCastCooldown.Restart();
			castConditionBrokenStream.Send();
		}
	}
	#endregion good charge

	public void Do(EnemyAbility ability, bool postMortem = false)
	{
		root.PushCommand(new Actions.MobAbility { who = this, ability = ability, postMortem = postMortem});
	}

	public override void ToSleep()
	{
		base.ToSleep ();
		root.root.logger.Log("Monster " +mi.id + " went to sleep; --"+root.tickCount);
	}

	public bool IsResisted(float power, CollorType color = CollorType.Green)
	{
        // Resisted only when the level strictly exceeds power, so equal values pass; the color
        // goes into the effectResisted event.
        if (mi.level > power)
        {
			root.effectResisted.Send(new UniRx.Tuple<Unit, CollorType>(this, color));
            return true;
        }
		return false;
	}

	public void AddAbility(EnemyAbility ability)
	{
		abilities.Add(ability);
		ability.OnAbilityAdded(this);
	}
}

[Serializable]
public class WeaponAbility : DamageAbility
{
	public string modelName { get; set; }

	/// <summary>
	/// Shows the weapon models and runs strikeCount attacks, skipping an attack once no enemies are
	/// alive, then hides the arms.
	/// </summary>
	public override IEnumerator Push()
	{
		root.view.ChangeWeaponModels(modelName);
		root.armsAreVisible.value = true;
		for (int i = 0; i < strikeCount.value; i++)
		{
			if (root.enemies.aliveEnemies.Count > 0)
				yield return new ActionProcess(PushAttack(i), root);
		}
		root.armsAreVisible.value = false;
	}

	public virtual IEnumerator PushAttack(int attackNumber) 
	{
		yield return new Actions.WeaponAttack(target, Hit(), this, GetSequencedSide(attackNumber));
	}

	protected BearStrikeAnimationType GetRandomSide()
	{
		return root.random.Bool() ? BearStrikeAnimationType.Left : BearStrikeAnimationType.Right;
	}

	protected BearStrikeAnimationType GetSequencedSide(int index)
	{
		// Even attack numbers strike left and odd ones right: 0 left, 1 right, 2 left.
		return index % 2 == 0 ? BearStrikeAnimationType.Left : BearStrikeAnimationType.Right;
	}
}

[Serializable]
public class ThorHammer : WeaponAbility
{
	[AbilityAttrib(0)] 
	[IsDamage] public Stats.FrontAimDamage damageFront = new Stats.FrontAimDamage();
	[AbilityAttrib(4)]
	public Stats.ProcInterval procInterval = new Stats.ProcInterval();
	[AbilityAttrib(5)] 
	[IsPercentValue]
	public Stats.DamagePercent damagePercent = new Stats.DamagePercent();
	[AbilityAttrib(6)] 
	[IsDamage]
	public Stats.RearAimDamage damageRear = new Stats.RearAimDamage();

	private int _count;

	public override IEnumerator Push()
	{
		// Plays the lightning view that matches the number of alive enemies before the strikes;
		// any other count shows nothing.
		switch (root.enemies.aliveEnemies.Count)
		{
			case 1:
				var effectView0 = root.view.ApplyEffectToEnemy ("lightning_aoe", 0, lifeTime: 0.26f);
				effectView0.SetTrigger ("central");
				break;
			case 2:
				var position = root.enemies.sideEnemies.First ().position.value;
				// With two enemies, a side enemy at position 1 gets the longer effect and the
				// right trigger.
				var effectView1 = root.view.ApplyEffectToEnemy ("lightning_aoe", 0, lifeTime: position == 1 ? 1.3f : 1f);
				effectView1.SetTrigger (position == 1 ? "right" : "left");
				break;
			case 3:
				var effectView2 = root.view.ApplyEffectToEnemy ("lightning_aoe", 0,  lifeTime: 1.3f);
				effectView2.SetTrigger ("aoe");
				break;
		}
		return base.Push();
	}

	public override IEnumerator PushAttack(int attackNumber)
	{
		var hit = Hit();
		_count++;
		// Every procInterval-th attack hits all targets at damagePercent; _count is not reset in
		// Push, so with interval 3 the third, sixth and ninth attacks are area hits even across
		// separate pushes.
		if ((int) procInterval.value == _count)
		{
			_count = 0;
			hit.damage = hit.damage * damagePercent.value;
			yield return new Actions.WeaponAttack(AbilityTarget.All, hit, this, GetSequencedSide(attackNumber));
		}
		else 
		{
			yield return new Actions.WeaponAttack(target, hit, this, GetSequencedSide(attackNumber));
		}
	}

	public override float GetTotalDamage(float levelCoef)
	{
		// Base damage times strikeCount plus rear damage counted twice, each floored after
		// scaling; base 10, coef 1.5, 3 strikes and rear 4 give 15 * 3 + 6 * 2 = 57.
		var dmg = (float) Math.Floor(damage.baseValue * levelCoef) * strikeCount.value;
		return dmg + (float)Math.Floor(damageRear.baseValue * levelCoef) * (2);
	}
}
