/*
 * Enemy abilities and passive effects for a battle. Abilities override Activate as coroutines that
 * yield actions, waits or nested processes for the battle runner to execute, and Forbidden decides
 * when they may be cast. Effects override Spread to subscribe to battle events, storing
 * subscriptions in collect or attaching them with AddTo, and ToSleep stops them. Damage is the
 * shared base attack; several subclasses run it to completion by wrapping base.Activate in an
 * ActionProcess before adding their own steps. root, carrier and multiplier come from the base
 * classes and tie each ability to its battle and owning unit.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using Stats;

namespace EnemyAbilities
{

  [Serializable]
  public class HealOther : Heal
  {
    /// <summary>
    /// Picks the other unit with the lowest hp to maxHp ratio, skipping any unit with a Mark
    /// effect, or null if none qualify. For example, 30/100 (0.3) loses to 50/200 (0.25).
    /// </summary>
    public override Unit FindTarget()
    {
      return carrier.carrier.EveryOneButNotThis(carrier).Where(
        unit => !unit.effects.Any(effect => effect is Mark))
        .OrderBy(enemy => enemy.hp.value / enemy.maxHp.value).FirstOrDefault();
    }
  }

  [Serializable]
  public class StateAbility : EnemyAbility
  {
    /// <summary>
    /// When true and the carrier is in its battle start state, the state applies with no
    /// preparation wait.
    /// </summary>
    protected bool instantOnStart = true;
    public Cell<bool> preparing = new BoolCell(false);
    public override void Spread()
    {
      base.Spread();
      root.monsterExecuter.Execute(StateCoro(), this);
    }

    /// <summary>
    /// preparing stays true for the 5-unit wait and is cleared before SpreadState runs, so
    /// listeners on preparing see the change before the state takes effect.
    /// </summary>
    public IEnumerator StateCoro()
    {
      preparing.value = true;
      if (!instantOnStart || !carrier.battleStartState)
      { 
        yield return root.view.GetWait(5);  
      }
      preparing.value = false;
      SpreadState();
    }
    
    public virtual void SpreadState()
    {
      
    }
  }

  [Serializable]
  public class SelfHeal : EnemyAbility
  {
    public float healKoeff = 0.5f;
    public SelfHeal()
    {
      type = EnemyAbilityType.Tank;
    }
    /// <summary>
    /// The heal is healKoeff times base monster hp times multiplier; with 0.5 and a multiplier of 2
    /// it equals one base monster hp. A Marked unit gets 0, but ChangeHp is still called.
    /// </summary>
    public override IEnumerator Activate(Unit e, InstanceController ic)
    {
      var hp = healKoeff * GarbageConstants.baseMonsterHp * multiplier;
      if (e.effects.Any(effect => effect is Mark)) 
        hp = 0;
      e.ChangeHp(hp);
      yield break;
    }
  }

	[Serializable]
	public class Damage : EnemyAbility
	{
	  [AbilityAttrib(0),EnemyDamageCoeff]
		public float damageCoeff = 1;
	  public float missChance = 0;

	  /// <summary>
	  /// Holds the most recent player damage event and is not serialized.
	  /// </summary>
	  [NonSerialized]
	  protected Actions.DamagePlayer damageEvent;
    public override string filledDescription
    {
      get
      {
        return Utils.CustomDiscription(description, GetDamage().Lift());
      }
    }

    /// <summary>
    /// Waits 0.2, shows the hit and camera shake, then yields the damage action. The miss chance is
    /// the ability's own plus the unit's current miss chance.
    /// </summary>
    public override IEnumerator Activate(Unit e, InstanceController ic)
    {
      yield return ic.view.GetWait(0.2f);

      if (e.showPlayerHit)
        ic.view.ShowPlayerHit(e.position.value);
		ic.view.ShakeCamera(2);
      damageEvent = new Actions.DamagePlayer{
        damage = GetDamage(),
        missChance = missChance + e.missChance.value,
        source = e
      };
      yield return damageEvent;
    }

    /// <summary>
    /// Product of six factors. For example, damageCoeff 1.5 and base mob damage 10, with every
    /// other factor at 1, gives 15.
    /// </summary>
    public float GetDamage()
    {
      return damageCoeff * GameData.instance.battleDesign.baseMobDamage * multiplier * carrier.outcomeDamageBoost.value * carrier.mi.damageMult * carrier.mi.damageLevelCoef;
    }

	}

	[Serializable]
	public class DamageWithHealing : Damage
	{
		[AbilityAttrib(1),IsPercentValue]
		public float healPercent = 1f;

    public override string filledDescription
    {
      get
      {
        return Utils.CustomDiscription(description, GetFullDamage(), GetHeal());
      }
    }

		/// <summary>
		/// The base attack finishes before the heal, which always targets the attacking unit
		/// itself.
		/// </summary>
		public override IEnumerator Activate(Unit e, InstanceController ic)
		{
			yield return new ActionProcess(base.Activate (e, ic), ic);
			yield return new Actions.HealEnemies
			{
				enemies = e.Lift(),
				hp = GetHeal()
			};
		}

		/// <summary>
		/// Uses damage rounded up. GetDamage 7.2 becomes 8, and with healPercent 0.5 that heals 4.
		/// </summary>
		float GetHeal()
		{
		  return GetFullDamage() * healPercent;
		}

	  float GetFullDamage()
	  {
	    return (float)Math.Ceiling(GetDamage());
	  }
	}

	[Serializable]
	public class BlindAttack : Damage
	{
		/// <summary>
		/// These fields hide the inherited ones of the same name. The base attack path through
		/// GetDamage and Damage.Activate reads the inherited values, while this class's own logic
		/// reads these.
		/// </summary>
		[AbilityAttrib(0),EnemyDamageCoeff]
		public float damageCoeff = 1;
		[AbilityAttrib(1)]
		public float missChance = 0.3f;

		public override IEnumerator Activate(Unit e, InstanceController ic)
		{
			// Redirected damage uses only the coefficient and base mob damage, without multiplier,
			// damage boost or level factors.
			var damage = damageCoeff * GameData.instance.battleDesign.baseMobDamage;
			// A unit at position 0, or a roll below missChance, attacks the player normally.
			// Otherwise a random other enemy is hit. With missChance 0.3, a roll of 0.5 on a unit
			// not at the front hits an ally.
			if (e.position.value == 0 || root.randomValue < missChance)
				yield return new ActionProcess(base.Activate (e, ic), ic);
			else
			{
				var target = ic.enemies.RandomButNotThis(e);
				yield return new Actions.DamageEnemies(target, new HitInfo
				{
					damage = damage,
				});
			}
		}
	}

	[Serializable]
  public class Suicide : Damage
  {
	  public override IEnumerator Activate(Unit e, InstanceController ic)
	  {
	    // The attack fully resolves before the unit sets its own hp to 0.
	    yield return new ActionProcess(base.Activate(e,ic), ic);
	    e.hp.value = 0;
	  }
  }

	[Serializable]
	public class CorpseEater : EnemyEffect
	{
		[AbilityAttrib(0)]
		public float restoreProcent;

		public CorpseEater()
		{
		}

		public override void Spread()
		{
			base.Spread();
			// Fires on every completed EnemyDeath action, not only deaths of the carrier's allies.
			// With maxHp 200 and restoreProcent 0.1, each death heals 20.
			collect = root.actionDone.Only<BattleAction, Actions.EnemyDeath>().Listen(action =>
			{
				var healValue = carrier.maxHp.value * restoreProcent;
				carrier.ChangeHp(healValue);
				var view = root.view.FindEnemyNode(carrier);
				// The heal is applied even when no view node is found; only the popup is skipped.
				if (view != null)
				    view.ShowHeal(healValue);
			});
		}
	}

	[Serializable]
	public class Guardian : EnemyEffect
	{
		[AbilityAttrib(0)]
		public float damageReduce;

		public Guardian()
		{
		}

		public override void Spread()
		{
			base.Spread();
			// Every alive enemy except the guardian gets a hit processor that moves part of each
			// hit onto the guardian. With a 40 damage hit and damageReduce 0.25, the ally takes 30
			// and a separate 10 damage command is pushed against the carrier.
			collect = root.enemies.aliveEnemies.ProcessEach(unit =>
			{
				if (unit == carrier)
				    return;
				unit.hitProcessor.Affect(this, result =>
				{
					var trans = damageReduce * result.damage;
					result.damage -= trans;
					var act = new Actions.DamageEnemies(carrier, new HitInfo { damage = trans });
					root.PushCommand(act);
					return result;
				}).AddTo(this);
			});
		}
	}

	[Serializable]
	public class ShinyArmor : EnemyEffect
	{
		public ShinyArmor()
		{
		}

		public override void Spread()
		{
			base.Spread();
			// Listens in the preparing phase, so these actions are cancelled or narrowed before
			// they run. Vegetality actions aimed at the carrier are cancelled outright.
			collect = root.ActionsOfTypePreparing<Vegetality.VegetalityAction>().Listen(action =>
			{
				if (action.resolvedTarget == carrier)
					action.Interrupt();
			});
			collect = root.ActionsOfTypePreparing<Actions.Interrupt>().Listen(action =>
			{
				// The carrier is removed from the Interrupt and Freeze target lists below, and the
				// action is cancelled only when no targets remain.
				if (action.enemy.Contains(carrier))
				{
					action.enemy = action.enemy.Where(unit => unit != carrier);
					if (!action.enemy.Any())
						action.Interrupt();
				}
			});
			collect = root.ActionsOfTypePreparing<Actions.Freeze>().Listen(action =>
			{
				if (action.enemy.Contains(carrier))
				{
					action.enemy = action.enemy.Where(unit => unit != carrier);
					if (!action.enemy.Any())
					    action.Interrupt();
				}
			});
		}
	}

	[Serializable]
	public class Snowball : EnemyEffect
	{
		[AbilityAttrib(0)]
		public float sizeCoeff = 0.3f;
		[AbilityAttrib(1)]
		public float hpCoeff = 0.3f;
		[AbilityAttrib(2)]
	  public int maxStackCount = 3;
    public Cell<int> currentStackCount = new Cell<int>(0);

		public Snowball()
		{
		}

		public override void Spread()
		{
			base.Spread();
		  // Each time the binding runs for stack count i, maxHp is scaled by 1 + hpCoeff * i and
		  // size by 1 + sizeCoeff * i, with the modifiers handed to the binding's collector.
		  // Current hp also rises by base maxHp * hpCoeff. With i = 2 and hpCoeff 0.3, maxHp is
		  // multiplied by 1.6.
		  currentStackCount.WhateverBind((i, collector) =>
		  {
		    collector.add = carrier.maxHp.AffectUnsafe(1 + hpCoeff * i);
        var hpChange = carrier.maxHp.baseValue * hpCoeff;
        carrier.ChangeHp(hpChange);
		    collector.add = carrier.scaleModifier.AffectUnsafe(1 + sizeCoeff*i);
		  })
				.AddTo(this);
			collect = carrier.hitReceived.Listen(val =>
			{
			  // Only blue hits whose source damage casts to 0 add a stack, capped at
			  // maxStackCount.
			  if (val.info.color == CollorType.Blue && (int)val.info.sourceDamage == 0 && currentStackCount.value < maxStackCount)
			      currentStackCount.value ++;
			});
		}

		public override void ToSleep()
		{
			base.ToSleep();
		}
	}

	[Serializable]
	public class StealthEffect : EnemyEffect
	{
		public StealthEffect() { }

		public override void Spread()
		{
			base.Spread();
		}
	}

  [Serializable]
  public class MightyStrike : Damage
  {
    [AbilityAttrib(1)]
    public ManaValue extraPrice = new ManaValue();
    [AbilityAttrib(2)]
    public int cardsToDestroy = 1;

    public override IEnumerator Activate(Unit e, InstanceController ic)
    {
      yield return new ActionProcess(base.Activate(e, ic), ic);
      SoundManager.PlayBattleSound("RegularAttack");
      // Cards whose effects all keep their identity visible are preferred. The whole hand is used
      // only when no such card exists.
      var cleanCards = root.abilityController.hand.Where(c => c.effects.All(val => !val.hidesIdentity)).ToList();
      var targets =
	      cleanCards.Any()
	      ? Utils.RandomElements(cleanCards, ic.random, cardsToDestroy) 
	      : Utils.RandomElements(root.abilityController.hand, ic.random, cardsToDestroy); 
     
      foreach (var target 
        in targets)
      {
        // Cursed picks are skipped, so fewer than cardsToDestroy cards may be replaced.
        if (target.HasEffect<CurseEffect>())
          continue;
        var viewAbil = root.hud.GetCardView(target);
        // The card view stays locked from the tear animation until the replacement is done, with
        // 0.5 and 1 waits in between.
        viewAbil.lockAnim = true;
        viewAbil.ResetAllTrigger();
        viewAbil.animator.SetTrigger("tear_hide");
        yield return new BattleWait(0.5);
        root.view.ApplyEffectToCard("MightyStrike", target.id, 1, 0);
        yield return new BattleWait(1);
        root.abilityController.RandomReplaceInHand(target);
        viewAbil.lockAnim = false;
      }
    }
  }

  [Serializable]
  public class StealthOnHpTriggerEffect : EnemyEffect
  {
    [AbilityAttrib(0)]
    public List<float> procent;

    public override void Spread()
    {
      base.Spread();
      // The stack is filled in ascending order, so Pop returns the highest threshold first. An
      // empty procent list makes this first Pop throw.
      var procents = new Stack<float>(procent.OrderBy(f=>f));
      var current = procents.Pop();
      // For example, with thresholds 0.25, 0.5 and 0.75, current starts at 0.75. At hp 0.6 it
      // triggers and pops 0.5. At hp 0.1 it triggers again and pops 0.25, leaving the stack empty.
      // The next trigger pops nothing and calls ToSleep.
      collect = carrier.hpRelative.Bind(proc =>
      {
        if (current >= proc)
        {
          var removeEffect = false;
          // Stealth is requested only when other enemies exist and the carrier is at the front and
          // not stunned. Thresholds are still consumed when these conditions fail.
          if (root.enemies.count > 1 && carrier.position.value == 0 && !carrier.stunned.value)
            root.PushCommand(new Actions.StealthAction { stealthTarget = carrier });
          while (current >= proc && procents.Count > 0)
          {
            current = procents.Pop();
            removeEffect = true;
          }
          if (!removeEffect)
            ToSleep();
        }
      });
    }
  }

  [Serializable]
	public class PowerGeneration : EnemyEffect
	{
		[AbilityAttrib(0), IsPercentValue]
		public DamageBuff damageBuff = new DamageBuff();

		/// <summary>
		/// Starts at 1 and feeds the carrier's outcome damage boost, which GetDamage multiplies in.
		/// With damageBuff 0.2, it reads 1.2 after one of the carrier's own abilities and 1.4 after
		/// two.
		/// </summary>
		public Cell<float> accumulatedBuff = new Cell<float>(1);
	    public override bool IsHasPassiveView => true;

	    public override void Spread()
	    {
	        base.Spread();
	        root.view.ApplyEffectToEnemy("Overcharge", carrier.position.value, this);
	        collect = carrier.outcomeDamageBoost.Affect(this, accumulatedBuff);
	        collect = root.actionDone.Listen(a =>
	        {
	            if (a is Actions.MobAbility&& (((Actions.MobAbility) a).who == carrier))
	            {
	                accumulatedBuff.value += damageBuff.value;
	                SoundManager.PlayBattleSound("ChargeElectric");
	            }
	        });
	    }
	}

  [Serializable]
  public class Siege : SwapBlocker
  {
    [AbilityAttrib(0)]
    public float duration;

    /// <summary>
    /// True while any alive enemy has a SwapBlockerEffect or is casting any SwapBlocker ability,
    /// including the caster itself.
    /// </summary>
    public static bool TimeNoon(Unit enemy, InstanceController ic) =>
      ic.enemies.aliveEnemies.Any(e => e.HasEffect<SwapBlockerEffect>())
      || ic.enemies.aliveEnemies.Any(e => e.castingAbility.value is SwapBlocker);
    public override bool Forbidden(Unit e, InstanceController ic)
    {
      return base.Forbidden(e, ic) || TimeNoon(e, ic);
    }
    public override IEnumerator Activate(Unit e, InstanceController ic)
    {
      yield return new Actions.TauntAction { duration = duration, tauntTarget = e };
    }
  }

  [Serializable]
  public class Turtle: SwapBlocker
  {
    [AbilityAttrib(0)]
    public float duration;

    public static bool TimeNoon(Unit enemy, InstanceController ic) =>
     ic.enemies.aliveEnemies.Any(e => e.HasEffect<SwapBlockerEffect>())
     || ic.enemies.aliveEnemies.Any(e => e.castingAbility.value is SwapBlocker);
    public override bool Forbidden(Unit e, InstanceController ic)
    {
      return base.Forbidden(e, ic) || TimeNoon(e, ic);
    }
    public override IEnumerator Activate(Unit e, InstanceController ic)
    {
      yield return new BattleWait(1);
      // The TurtleEffect is yielded between two 1-unit waits.
      yield return new TurtleEffect { duration = duration };
      yield return new BattleWait(1);
    }
  }

  /// <summary>
  /// Empty base type that the TimeNoon checks use to recognize swap-blocking abilities.
  /// </summary>
  [Serializable]
  public class SwapBlocker : EnemyAbility {
    
  }

  [Serializable]
  public class Trench : SwapBlocker
  {
    [AbilityAttrib(0)]
    public float duration;
    [AbilityAttrib(1)]
    public float damageReduce;
    public int self;

    public static bool TimeNoon(Unit enemy, InstanceController ic) =>
      ic.enemies.aliveEnemies.Any(e => e.HasEffect<SwapBlockerEffect>())
      || ic.enemies.aliveEnemies.Any(e => e.castingAbility.value is SwapBlocker);
    public override bool Forbidden(Unit e, InstanceController ic)
    {
      return base.Forbidden(e, ic) || TimeNoon(e, ic);
    }
    public override IEnumerator Activate(Unit e, InstanceController ic)
    {
      // self == 1 taunts with the carrier itself; any other value uses the front enemy.
      // damageReduce is passed through as the reflection amount.
      yield return new Actions.TrenchAction { duration = duration, damageReflection = damageReduce, tauntTarget = self == 1 ? carrier : ic.enemies.front};
    }
  }

  [Serializable]
  public class CutOff : Damage
  {
    public float bleedDamage;
    public float duration;
    public float interval;

    public override IEnumerator Activate(Unit e, InstanceController ic)
    {
      yield return new CoroProcess(base.Activate(e, ic), e);
      var dotPlayerEffect = new DotPlayerEffect();
      // Bleed scales geometrically with level. bleedDamage 5, damageCoeff 1.2 and level 3 give 5 *
      // 1.44 = 7.2 per tick.
      dotPlayerEffect.dotDamage = (float)(bleedDamage * Math.Pow(damageCoeff, e.mi.level - 1));
      dotPlayerEffect.duration = duration;
      dotPlayerEffect.interval = interval;
      ic.PushEffect(dotPlayerEffect);
    }
  }

  [Serializable]
  public class DotPlayerEffect : InstanceEffect
  {
    /// <summary>
    /// Not serialized; a new timer is built on each Spread.
    /// </summary>
    [JsonIgnore]
    private ForwardAccumulator timer;
    public float interval;
    public float dotDamage;

    public override void Spread()
    {
		base.Spread ();
      // Accumulates squad delta time and fills once per interval. Each fill damages the player
      // immediately through ExecuteAction, then restarts the timer.
      timer = new ForwardAccumulator(root.squadDt, interval);
      timer.Restart();
      collect = timer.filled.Listen(() =>
      {
		root.view.ShakeCamera(2);
        var bc = new Actions.DamagePlayer()
        {
          damage = dotDamage,
        };
        root.ExecuteAction(bc);
        timer.Restart();
      });
      collect = timer;
    }

  }

  public class WeaponReduceDamageEffect : InstanceEffect
  {
    public int strikeCount;
    private int _strikeCount;
    [IsPercentValue]
    public float modifier = 1;

    public override void Spread()
    {
      base.Spread();
      _strikeCount = 0;
      // Only weapon-sourced melee hits are scaled, but every hit passing through counts toward
      // strikeCount. A strikeCount of 0 or less means no hit limit. The counter resets on each
      // Spread.
      collect = root.meleeHitProcessor.Affect(this, hit =>
      {
        if (hit.info.sourceDamage == sourceHitDamage.weapon)
          hit.damage *= modifier;
        if (strikeCount > 0)
        {
          _strikeCount++;
          if (_strikeCount >= strikeCount)
          {
            ToSleep();
          }
        }
        return hit;
      });
    }
  }

  [Serializable]
  public class Revive : EnemyAbility
  {
    public override bool Forbidden(Unit e, InstanceController ic)
    {
      // Cannot be cast with an empty graveyard.
      return base.Forbidden(e, ic) || ic.enemies.deadEnemies.Count == 0; 
    }

    public override IEnumerator Activate(Unit e, InstanceController ic)
    {
      var graveyard = ic.enemies.deadEnemies;
      // Takes a random number of dead monsters, from range arguments 1 and count + 1, starting at
      // the front of the graveyard. ToList fixes that set before any spawn runs.
      var toRevive = graveyard.Take(ic.RandomRange(1, graveyard.Count + 1));
      foreach (var mi in toRevive.ToList()) yield return new Actions.SpawnMonster(mi, -1, false, null, 0.5f);
    }

  }

  [Serializable]
  public class CrystalMelt : EnemyAbility
  {
    public override void Spread()
    {
      base.Spread();
      // Drains maxHp / castTime per unit of monster time, so full hp is lost over castTime. With
      // maxHp 100, castTime 4 and dt 0.5, each tick removes 12.5.
      collect = root.monsterDt.Listen(dt =>
      {
        carrier.ChangeHp(-carrier.maxHp.value / castTime * dt);
      });
    }
  }

  [Serializable]
  public class IceBlast : Damage
  {
    public override IEnumerator Activate(Unit e, InstanceController ic)
    {
      // The carrier dies before the blast. The optional player damage has no miss chance and names
      // the carrier as its source.
      carrier.hp.value = 0;
      if (damageCoeff > 0)
      {
        yield return new BattleWait(0.5f);
        yield return new Actions.DamagePlayer() { damage = GetDamage(), source = carrier};
      }
    }
  }

  [Serializable]
  public class WindStorm : EnemyAbility
  {
    [AbilityAttrib(0)]
    public float frozenTime;
    public override IEnumerator Activate(Unit e, InstanceController ic)
    {
      yield break;
    }
  }

  [Serializable]
  public class TakeCover : EnemyAbility
  {
    public override bool Forbidden(Unit e, InstanceController ic)
    {
      // Exact type match, so a subclass of EvolveEffect does not block this.
      return base.Forbidden(e, ic) || e.effects.Any(eff => eff.GetType() == typeof(EvolveEffect));
    }
    public override IEnumerator Activate(Unit e, InstanceController ic)
    {

      var takeCoverEffect = root.NewEnemyEffect<TakeCoverEffect>();
      e.PushEffect(takeCoverEffect ,false);
      yield break;
    }
  }

	[Serializable]
		public class IceGrip : Damage
		{
		[AbilityAttrib(1)]
		public float modifier;

		[AbilityAttrib(2)]
		public int strikeCount = 10;

		public override IEnumerator Activate(Unit e, InstanceController ic)
		{
			yield return new ActionProcess(base.Activate(e, ic), ic);
			// Weapon damage is scaled by modifier for strikeCount melee hits; the 999 duration
			// keeps the effect alive until the hit limit is reached.
			var damageReduce = new WeaponReduceDamageEffect
			{
				modifier = modifier,
				strikeCount = strikeCount,
				duration = 999f,
			};
			ic.PushEffect(damageReduce);
		}
	}

	[Serializable]
	public class CardShuffleAbility : EnemyAbility
	{
		public int overrideMana;
		public int cardsChanged;
    public int hasOpenCards;
    /// <summary>
    /// Indexed by enemy position (0 to 2) and by hand slot (0 to 3) in ShowShiffle.
    /// </summary>
    readonly int[] enemyPosition = new[] { 0, 5, -5 };
    readonly float[] coordinate  = new [] { 3.2f, 1f, -1f, -3.2f };
    public override bool Forbidden(Unit e, InstanceController ic)
    {
      // Cannot be cast when fewer than hasOpenCards uncursed cards are in hand.
      return base.Forbidden(e, ic) || ic.abilityController.hand.Count(ability => !ability.HasEffect<CurseEffect>()) < hasOpenCards;
    }
    public override IEnumerator Activate(Unit e, InstanceController ic)
    {
      var count = Math.Min(cardsChanged, ic.abilityController.hand.Count(ability => !ability.HasEffect<CurseEffect>())); 
      var listAbilities = ic.abilityController.hand.Where(ability => !ability.HasEffect<CurseEffect>()).ToList();
      var randomList = new List<BaseAbility>();
      // Removing each pick from the list keeps the chosen cards distinct.
      for (int i = 0; i < count; i++)
      {
        var ab = listAbilities.RandomElement(root.random);
        randomList.Add(ab);
        listAbilities.Remove(ab);
      }

      ShowShiffle(ic, e, randomList);
      yield return new BattleWait(1);
      foreach (var ab in randomList)
      {
        var viewAbil = ic.hud.GetCardView(ab);
        viewAbil.ResetAllTrigger();
        viewAbil.lockAnim = true;
        root.view.ApplyEffectToCard("CardBurn", ab.id, 1.5f, 0f);
        viewAbil.animator.SetTrigger("BurnCard_hide");
      }
      yield return new BattleWait(1.5f);
      foreach (var ab in randomList)
      {
        var newAbility = root.abilityController.ShuffleInHand(ab);
        // The curse amount is overrideMana minus the new card's current cost plus its base cost.
        // With overrideMana 5, cost 3 and base 3, that gives 5.
        newAbility.effects.Add(new CurseEffect((int) (overrideMana - newAbility.manaCost.value + newAbility.baseCost)));
      }        
      // Unlocks every card view, not only the replaced ones.
      foreach (var viewAbil in root.hud.GetCardsView())
      {
        viewAbil.ResetAllTrigger();
        viewAbil.lockAnim = false;
      }
    }

    void ShowShiffle(InstanceController ic, Unit e, List<BaseAbility> abilities)
    {
      foreach (var abilID in abilities)
      {
        var curse_anim = ic.view.ApplyEffectToSquadView("BirdMage_curse", 1.05f);
        int targetPos = ic.hud.GetBattleAbilityPosition(abilID);
        // A card without a hand slot ends the animation for all remaining cards.
        if (targetPos == -1)
          return;
        var icon = curse_anim.GetComponentInChildren<Transform>();
        icon.localPosition = new Vector3(enemyPosition[e.position.value], -2);
        // Stops any running tweens on the icon before starting the new move.
        DOTween.Kill(icon);
        icon.DOLocalMove(new Vector3(coordinate[targetPos], -5, 0), 0.3f);
      }
    }
  }

  [Serializable]
  public class Evolve : EnemyAbility
  {
    [AbilityAttrib(0)]
    public float modifier;
    [AbilityAttrib(1)]
    public int maxEvolveStack =2;
    public override bool Forbidden(Unit e, InstanceController ic)
    {
      // Forbidden once the unit's EvolveEffect reaches maxEvolveStack.
      return base.Forbidden (e, ic) || e.effects.Any(eff => eff.GetType() == typeof(EvolveEffect) && ((EvolveEffect) eff).level.value >= maxEvolveStack);
    }

    public override IEnumerator Activate (Unit e, InstanceController ic)
    {
      // The first cast adds the effect at level 1 with the base modifier; later casts raise the
      // level by one.
      var evolved = e.GetEffect<EvolveEffect>();
      if (evolved == null)
      {
        var evolveEffect = root.NewEnemyEffect<EvolveEffect>();
        evolveEffect.level.value = 1;
        evolveEffect.baseModifier = modifier;
        e.PushEffect(evolveEffect, false);
      }
      else if (evolved.level.value < maxEvolveStack)
        evolved.level.value++;
      yield break;
    }
  }

  [Serializable]
  public class GoDeeper : EnemyAbility
  {
    public float damagePercent;
    public float sizePercent;
    public override bool Forbidden(Unit e, InstanceController ic)
    {
      // Cannot be cast while the unit already carries a GoDeeperEffect.
      return base.Forbidden(e, ic) || e.effects.Count > 0 && e.effects.Any(effect => effect is GoDeeperEffect);
    }

    public override IEnumerator Activate(Unit e, InstanceController ic)
    {
      var goDeeperEffect = ic.NewEnemyEffect<GoDeeperEffect>();
      goDeeperEffect.damagePercent = damagePercent;
      goDeeperEffect.sizePercent = sizePercent;
      e.PushEffect(goDeeperEffect, false);
      yield break;
    }
  }
}
