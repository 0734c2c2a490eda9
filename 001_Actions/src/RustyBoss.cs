/*
 * Implements enemy effects for boss fights, plus two battle actions that stage a crystal
 * encasement sequence. Each EnemyEffect does its work in Spread. It subscribes to battle streams
 * on root, such as monsterDt ticks, pushedAction, actionPrepare and hitConfirmed, or to streams on
 * its carrier, such as hpRelative, effects and hitProcessor, and hands each subscription to
 * collect. One-shot effects call ToSleep right after acting. Effects change combat by pushing
 * commands through root, rewriting the target of a prepared action, or installing hit processors
 * that edit a HitResult. ColdEmbrace pushes EmbraceAction as HP thresholds pass; that action puts
 * a crystal in the boss's place, summons two more crystals and shuffles the slots.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

[Serializable]
public class RustyBossAnimationController : EnemyEffect
{
  /// <summary>
  /// Returns a new constant false cell on every read, so the effect reports itself as not visible
  /// to the player.
  /// </summary>
  public override ICell<bool> visibleToPlayer { get { return new StaticCell<bool>(false); } }

  public override void Spread()
  {
    base.Spread();
    // Runs Delay as a coroutine on monsterExecuter with this effect as its owner, so the listeners
    // below are wired only after the coroutine resumes.
    root.monsterExecuter.Execute(Delay(), this);
  }

  IEnumerator Delay()
  {
    Utils.PlayRustyBossSound("RustyIntro");
    // The intro sound plays at once, but the setup below waits for the first actionDone event.
    yield return new WaitForStreamEvent(root.actionDone.FirstOnly());
    collect = root.timeBeforeDeathWindow.Affect(this, 2.5f);
    // Turns off the player-hit display and the prepare animation for this boss's node before the
    // boss's own triggers take over.
    carrier.showPlayerHit = false;
    root.view.FindEnemyNode(carrier).showPrepareAnimation = false;
    // The as cast gives null if the node's enemyView is not an EnemyNode.
    EnemyNode node = root.view.FindEnemyNode(carrier).enemyView as EnemyNode;
    // Maps each pushed action to an animation choice for the boss node.
    collect = root.pushedAction.Listen(action => {
        // When the carrier's own EnemyDeath arrives, the carrier is cleaned and no trigger is
        // chosen.
        if (action is Actions.EnemyDeath && ((Actions.EnemyDeath)action).subject == carrier) {
          carrier.Clean();
          return;
        }
        // Only MobAbility actions whose who is the carrier get past this point; all other actions
        // are ignored.
        if (!(action is Actions.MobAbility attackAction && attackAction.who == carrier))
          return;
        // A PhaseAction reaches this check only if it also passed the MobAbility test. It gets a
        // 0.4 s delay and the phase2 trigger.
        if (action is Actions.PhaseAction) {
          ((Actions.PhaseAction)action).delay = 0.4f;
          node.SendTrigger("phase2");
        } else {
          EnemyAbility ability = ((Actions.MobAbility)action).ability;
          // A SummonDrone ability is delayed 0.4 s and uses castDrone; any other ability uses the
          // plain attack trigger.
          if (ability is EnemyAbilities.SummonDrone) {
            ability.delay = 0.4f;
            node.attackTrigger = "castDrone";
          } else
            node.attackTrigger = "attack";
        }
      }
    );
    // When the player's dead cell becomes true, visual effects are disabled and the boss plays
    // leave.
    collect = root.player.dead.Where(val => val).Listen(() => {
        (root.view as VisualsManager).DisableEffects();
        node.SendTrigger("leave");
      }
    );
  }
}

[Serializable]
public class BoomEffect : EnemyEffect
{
  public override ICell<bool> visibleToPlayer { get { return new StaticCell<bool>(false); } }

  /// <summary>
  /// A fraction of max HP: 0.2 means the effect fires at 20%.
  /// </summary>
  [AbilityAttrib(0), IsPercentValue]
  public float hpTrigger = 0.2f;

  public override void Spread()
  {
    base.Spread();
    // WhenOnce fires the first time relative HP is at or below hpTrigger. For example, 100 of 500
    // HP gives 0.2 and fires.
    collect = carrier.hpRelative.WhenOnce(val => val <= hpTrigger).Listen(() => {
        // Clones the Boom template from gameData, so the carrier owns a separate instance.
        EnemyAbility dot = root.root.gameData.enemyAbilities.FirstOrDefault(val => val.id == "Boom").Clone();
        carrier.abilities.Add(dot);
        // The same ability instance that was added to the carrier's list is handed to the
        // BoomAction.
        root.PushCommand(new Actions.BoomAction{ability = dot, who = carrier});
      }
    );
  }
}
[Serializable]
public class Adaptation : EnemyEffect
{
  /// <summary>
  /// Holds the ids of dot effects already answered with an immunity.
  /// </summary>
  List<string> dotIds = new List<string>();

  public override void Spread()
  {
    // Cleared before base.Spread, so each spread starts with no remembered ids.
    dotIds.Clear();
    base.Spread();
    // Runs after a DotEffect has been added to the carrier. The first time an id is seen, immunity
    // to that id is registered; later additions with the same id skip the Affect call.
    collect = carrier.effects.ObserveAdd().Where(val => val.Value is DotEffect).Listen(val => {
        if (!dotIds.Contains(val.Value.id)) {
          dotIds.Add(val.Value.id);
          carrier.effectsImmunity.Affect(this, val.Value.id);
        }
      }
    );
  }
}
[Serializable]
public class SwampDweller : EnemyEffect
{
  [AbilityAttrib(0), IsPercentValue]
  public CollorType cardCollor = CollorType.Green;

  [AbilityAttrib(1), IsPercentValue]
  public float damageReduce = 0.5f;
 
  public override void Spread()
  {
    base.Spread();
    // The hit listener is set up only if the carrier has EnemyPhase when Spread runs; otherwise
    // this effect does nothing.
    if (carrier.HasEffect<EnemyPhase>()) {
      collect = root.hitConfirmed.Listen((Action<HitResult>) (hit => {
            if (hit.unit == carrier) {
              // A hit is reduced only if its sourceDamage, truncated to int, is 0 and its color
              // equals cardCollor. The cast makes 0.7 count as zero. Example: a 40-damage Green
              // hit with damageReduce 0.5 becomes 20.
              HitResult hitResult = (int) hit.info.sourceDamage == 0 ? (hit.info.color == cardCollor ? hit : (HitResult) null) : (HitResult) null;
              if (hitResult != null)
                hitResult.damage *= damageReduce;
            }
          }));
    }
  }
}

[Serializable]
public class HealBubble : EnemyEffect
{
  [AbilityAttrib(0), EnemyHealCoeff]
  public float healCoeff = 1f;

  [AbilityAttrib(1)]
  public float delay = 10f;

  public override void Spread()
  {
    base.Spread();
    // A local timer captured by the listener, so it restarts at zero on every Spread.
    float timeBuffer = 0f;
    collect = root.monsterDt.Listen(dt => {
        timeBuffer += dt;
        // Accumulates monster time and does nothing until delay seconds have passed.
        if (timeBuffer < delay)
          return;
        // Heal amount is healCoeff × baseHealAmount × hpLevelCoef; for example 1 × 50 × 1.2 = 60.
        float num = healCoeff * GameData.instance.battleDesign.baseHealAmount * carrier.mi.hpLevelCoef;
        carrier.ChangeHp(num);
        UnitView unitView = root.view.FindEnemyNode(carrier);
        if (unitView != null)
          unitView.ShowHeal(num);
        // Calls ToSleep right after the heal.
        ToSleep();
      }
    );
  }
}
[Serializable]
public class GuardTheLeader : EnemyEffect
{
  [AbilityAttrib(0)]
  public float damageReduce = 0f;

  public override void Spread()
  {
    base.Spread();
    // ProcessEach runs for alive enemies, but only the carrier's entry gets a hit processor.
    collect = root.enemies.aliveEnemies.ProcessEach(unit => {
        if (unit != carrier)
          return;
        // Takes a damageReduce share off each hit and sends it to every other enemy. With 0.3 and
        // a 100-damage hit, the carrier takes 70 and the others receive a DamageEnemies of 30.
        // With the default 0, a zero-damage command is still pushed.
        unit.hitProcessor.Affect(this, result => {
          float amount = damageReduce * result.damage;
          result.damage -= amount;
          Actions.DamageEnemies damageEnemiesAction = new Actions.DamageEnemies(root.enemies.EveryOneButNotThis(carrier), new HitInfo{damage = amount});
          root.PushCommand(damageEnemiesAction);
          return result;
        }).AddTo(this);
      }
    );
  }
}
[Serializable]
public class PigeonBrotherhood : EnemyEffect
{
  [AbilityAttrib(0)]
  public List<string> buffids = new List<string>();

  [AbilityAttrib(1)]
  public float cooldown = 10f;

  [AbilityAttrib(2)]
  public float durationEffect = 6f;

  public override void Spread()
  {
    base.Spread();
    // A local timer shared only with the listener below.
    float timeBuffer = 0f;
    collect = root.monsterDt.Listen(dt => {
        timeBuffer += dt;
        if (timeBuffer < cooldown)
          return;
        // Resets the timer, so a buff is applied about every cooldown seconds, for example near
        // 10, 20 and 30 with cooldown 10.
        timeBuffer = 0f;
        // Picks one id from buffids using the battle's random source.
        string buffId = buffids.RandomElement(root.random, false);
        EnemyEffect effect = root.root.gameData.enemyEffects.FirstOrDefault(val => val.id == buffId);
        if (effect != null) {
          // Writes durationEffect onto the gameData template itself, so the clone pushed next
          // carries it.
          effect.duration = durationEffect;
          carrier.PushEffect(effect.Clone());
        }
      }
    );
  }
}
[Serializable]
public class CardShuffle : EnemyEffect
{
  public override ICell<bool> visibleToPlayer { get { return new StaticCell<bool>(false); } }

  public override void Spread()
  {
    base.Spread();
    // Refills the player's hand once, then sleeps straight away.
    root.abilityController.RefillHand();
    ToSleep();
  }
}


[Serializable]
public class IceBlow : EnemyEffect
{
  public override ICell<bool> visibleToPlayer { get { return new StaticCell<bool>(false); } }

  [AbilityAttrib(0)]
  public float damageCoeff = 1f;

  public override void Spread()
  {
    base.Spread();
    // Shakes the camera, pushes one DamagePlayer command and then sleeps, so the effect acts once
    // per spread.
    root.view.ShakeCamera(2f);
    Actions.DamagePlayer damagePlayer = new Actions.DamagePlayer{damage = GetDamage()};
    root.PushCommand(damagePlayer);
    ToSleep();
  }

  float GetDamage()
  {
    // Damage is the product of the coefficient, base mob damage, outgoing boost and the two
    // monster multipliers. For example, 1 × 20 × 1 × 1.5 × 2 = 60.
    return damageCoeff * GameData.instance.battleDesign.baseMobDamage * carrier.outcomeDamageBoost.value * carrier.mi.damageMult * carrier.mi.damageLevelCoef;
  }
}

[Serializable]
public class ShieldBoss : EnemyEffect
{
  public override ICell<bool> visibleToPlayer { get { return new StaticCell<bool>(false); } }

  [AbilityAttrib(0)]
  public float shieldCoeff = 0.3f;

  public override void Spread()
  {
    base.Spread();
    // The absorb budget is fixed once from maxHp at spread time; for example 0.3 × 1000 = 300.
    float maxDamage = shieldCoeff * carrier.maxHp.value;
    collect = root.enemies.aliveEnemies.ProcessEach(unit => {
        if (unit != carrier)
          return;
        // Each hit is marked unsuccessful and zeroed, and only what exceeds the budget passes.
        // Budget 300, hit 120 leaves 180 and 0 damage; then hit 250 leaves -70 and 70 damage. On
        // the next hit the budget is negative, so ToSleep runs and the budget resets to 0; a 50
        // hit then passes as 50.
        collect = unit.hitProcessor.Affect(this, result => {
            if (maxDamage < 0.0) {
              ToSleep();
              maxDamage = 0f;
            }
            maxDamage -= result.damage;
            result.damage = 0f;
            result.succesful = false;
            if ((double) maxDamage < 0.0)
              result.damage = -maxDamage;
            return result;
          }
        );
      }
    );
  }
}

[Serializable]
public class CardColorShield : EnemyEffect
{
  [AbilityAttrib(0)]
  public float reduction = 0.2f;

  [AbilityAttrib(1)]
  public float interval = 5f;

  /// <summary>
  /// Color names, compared with result.info.color.ToString(), that the shield cycles through.
  /// </summary>
  [AbilityAttrib(2)]
  public List<string> order;

  [NonSerialized]
  private IEffectViewProxy anim;

  /// <summary>
  /// Index into order of the current shield color; it starts at 0.
  /// </summary>
  [NonSerialized]
  private int orderIdx;

  public override void Spread()
  {
    base.Spread();
    // The visual must exist before UpdateShieldColor runs, since that method returns early while
    // anim is null.
    anim = root.view.ApplyEffectToEnemyNode("RustyBoss_shield", carrier.position.value, 2, this, 0f);
    Utils.PlayRustyBossSound("ShieldDeploy");
    UpdateShieldColor();
    float counter = 0f;
    collect = root.monsterDt.Listen(dt => {
        counter += dt;
        if (counter < (double) interval)
          return;
        counter = 0f;
        // Every interval seconds the index advances modulo the list size: with 3 entries it goes
        // 0, 1, 2, 0.
        orderIdx = (orderIdx + 1) % order.Count;
        UpdateShieldColor();
        anim.SetTrigger("appear");
      }
    );
    collect = carrier.hitProcessor.Affect(this, result => {
        // Only hits whose sourceDamage truncates to 0 and whose color matches the current entry
        // are reduced. With reduction 0.2, 100 becomes 80. Above 0.95 an immune effect is also
        // shown.
        if ((int) result.info.sourceDamage == 0 && result.info.color.ToString() == order[orderIdx]) {
          result.damage *= 1f - reduction;
          if (reduction > 0.95)
            root.view.ShowImmuneEffect(1f, carrier.position.value);
        }
        return result;
      }
    );
  }

  /// <summary>
  /// Tints every SpriteRenderer under the shield visual to the current order color, keeping each
  /// renderer's own alpha. An unrecognized name gives black. Plays the polarization sound on each
  /// call, including the first from Spread.
  /// </summary>
  void UpdateShieldColor()
  {
    if (anim == null)
      return;
    Color color;
    switch (order[orderIdx]) {
      case "Red":
        color = new Color((float) byte.MaxValue / (float) byte.MaxValue, 0.474f, 0f);
        break;
      case "Green":
        color = new Color(0f, (float) byte.MaxValue / (float) byte.MaxValue, 0.2f);
        break;
      case "Blue":
        color = new Color(0f, 0.709f, (float) byte.MaxValue / (float) byte.MaxValue);
        break;
      case "Purple":
        color = new Color(0.568f, 0f, 0.992f);
        break;
      default:
        color = Color.black;
        break;
    }
    ((anim as EffectViewProxy).owner.GetComponentsInChildren<SpriteRenderer>()).ForEach(sRenderer 
      => sRenderer.color = new Color(color.r, color.g, color.b, sRenderer.color.a));
    Utils.PlayRustyBossSound("shield_polarization");

  }
}

[Serializable]
public class DynamicShield : EnemyEffect
{
  [NonSerialized]
  private IEffectViewProxy anim;

  [AbilityAttrib(0)]
  public float shield = 100f;

  public override void Spread()
  {
    base.Spread();
    // Grants shield points, and sleeps once shieldCount drops to 0 or below.
    carrier.Shield(shield);
    collect = carrier.shieldCount.Where(s => s <= 0.0).Listen(s => ToSleep());
    // Leaves the hit result unchanged; it only plays a hit animation and a sound.
    collect = carrier.hitProcessor.Affect(this, result => {
        if (anim != null)
          anim.SetTrigger("hit");
        Utils.PlayRustyBossSound("DroneHit");
        return result;
      }
    );
    // The shield visual appears a second later through Delay, so hits before then play only the
    // sound.
    root.monsterExecuter.Execute(Delay(), this);
  }

  IEnumerator Delay()
  {
    yield return new BattleWait(1d);
    anim = root.view.ApplyEffectToEnemyNode("drone_shield", carrier.position.value, 0, this, 1f);
  }

  /// <summary>
  /// Besides fading the visual, puts the DroneShieldStatusIcon effect to sleep if the carrier has
  /// one.
  /// </summary>
  public override void ToSleep()
  {
    if (anim != null)
      anim.SetTrigger("disappear");
    EnemyEffect enemyEffect = carrier.effects.FirstOrDefault(val => val.id == "DroneShieldStatusIcon");
    if (enemyEffect != null)
      enemyEffect.ToSleep();
    base.ToSleep();
  }
}

[Serializable]
public class HideEffect : EnemyEffect
{
  [AbilityAttrib(0)]
  public List<string> abilites = new List<string>();

  public override void Spread()
  {
    base.Spread();
    // Only targeted actions whose source id is listed in abilites are redirected.
    collect = root.actionPrepare.Where(val => val is TargetedAction && abilites.Contains(((TargetedAction)val).source.id)).Listen(val => {
        TargetedAction action = val as TargetedAction;
        // For Back targets: with 3 alive, the first side enemy other than the carrier is chosen;
        // with 2 alive, the other alive enemy. Any other count keeps the original target.
        if (action.source.target == AbilityTarget.Back) {
          if (root.enemies.aliveEnemies.Count == 3)
            action.resolvedTarget = root.enemies.sideEnemies.FirstOrDefault(e => e != carrier);
          else if (root.enemies.aliveEnemies.Count == 2)
            action.resolvedTarget = root.enemies.aliveEnemies.FirstOrDefault(e => e != carrier);
        }
        // RandomSingle is redirected to a random enemy other than the carrier whenever more than
        // one is alive.
        if (action.source.target == AbilityTarget.RandomSingle && root.enemies.aliveEnemies.Count > 1)
          action.resolvedTarget = root.enemies.RandomButNotThis(carrier);
      }
    );
  }
}

[Serializable]
public class TooBig : EnemyEffect
{
  private IEffectViewProxy anim;

  public override void Spread()
  {
    base.Spread();
    // Every prepared targeted action first recycles the previous TooBig visual.
    collect = root.actionPrepare.Where(val => val is TargetedAction).Listen(val => {
        if (anim != null) {
          anim.Recycle();
          anim = null;
        }
        TargetedAction action = val as TargetedAction;
        // Actions aiming at random, back or back-row targets are pulled onto the carrier while its
        // HP is above 0. A visual is shown that gets its end trigger after 1.5 s.
        if ((action.source.target == AbilityTarget.RandomMulty || action.source.target == AbilityTarget.RandomSingle || action.source.target == AbilityTarget.Back || action.source.target == AbilityTarget.BackRow) && carrier.hp.value > 0.0) {
          anim = root.view.ApplyEffectToEnemy("TooBig", carrier.position.value, this, 1f);
          anim.SendTriggerDelayed("end", 1.5f);
          action.resolvedTarget = carrier;
        }
      }
    );
  }

  public override void ToSleep()
  {
    base.ToSleep();
    if (anim == null)
      return;
    anim.SetTrigger("end");
  }
}

[Serializable]
public class SoulEater : EnemyEffect
{
  [AbilityAttrib(0)]
  public float hpIncrease = 1f;

  [AbilityAttrib(1)]
  public float speedIncrease = 1f;

  [AbilityAttrib(2)]
  public float scaleMonster = 1f;

  private int[] coordinate;

  public override void Spread()
  {
    base.Spread();
    // X offsets indexed by slot position: slot 0 → 0, slot 1 → 5, slot 2 → -5.
    coordinate = new int[]
    {
      0,
      5,
      -5
    };
    // Reacts only to the deaths of other enemies. The animation runs on whatevewExecuter with no
    // owner.
    collect = root.enemies.enemyDead.Listen(val => {
        if (val == carrier)
          return;
        root.whatevewExecuter.Execute(ApplyEffect(val.position.value), null);
      }
    );
  }

  IEnumerator ApplyEffect(int pos)
  {
    PlayDefaultSound();
    VisualEffectView vev = root.view.ApplyEffectToSquadView("SoulEater", 3f);
    // GetComponentInChildren also checks the object itself, so this returns the root Transform of
    // the view.
    Transform transformView = vev.GetComponentInChildren<Transform>();
    // The effect starts at the dead enemy's slot offset, then slides to the carrier's slot offset
    // over 0.6 s before the buffs land.
    transformView.localPosition = new Vector3((float)coordinate[pos], 0.0f, 0.0f);
    yield return new BattleWait(0.7f);
    transformView.DOLocalMoveX((float)coordinate[carrier.position.value], 0.6f);
    yield return new BattleWait(0.6);
    // GuardAccelerationFake is pushed only if the carrier has no FakeEffect yet.
    if (!carrier.HasEffect<FakeEffect>())
    {
      EnemyEffect effect = root.root.gameData.enemyEffects.FirstOrDefault(val => val.id == "GuardAccelerationFake");
      carrier.PushEffect(effect.Clone());
    }
    // Current HP gains hp × hpIncrease; for example, 300 HP with hpIncrease 1 gains 300.
    carrier.maxHp.Affect(this, 1f + hpIncrease);
    carrier.ChangeHp(carrier.hp.value * hpIncrease);
    carrier.chargeMultiplier.Affect((ILiving) this, 1f + speedIncrease);
    collect = carrier.scaleModifier.AffectUnsafe(1f + scaleMonster);
  }
}

[Serializable]
public class CrystalEffect : EnemyEffect
{
  /// <summary>
  /// The enemy this crystal stands in for; side crystals get null.
  /// </summary>
  [NonSerialized][NotAChild]
  public Unit underlyingEnemy;

  public bool regen;

  /// <summary>
  /// Elapsed time since Spread, counted by the monsterDt listener.
  /// </summary>
  public float _duration;
  public float _targetDuartion;

  private IEffectViewProxy anim;

  public CrystalEffect()
  {
  }

  /// <summary>
  /// The constructor's _duration parameter fills _targetDuartion, not the elapsed-time field of the
  /// same name.
  /// </summary>
  public CrystalEffect(Unit enemy, float _duration, bool _regen = false)
  {
    underlyingEnemy = enemy;
    _targetDuartion = _duration;
    regen = _regen;
  }

  public override ICell<bool> visibleToPlayer { get { return new StaticCell<bool>(false); } }

  public override void Spread()
  {
    base.Spread();
    _duration = 0f;
    collect = root.monsterDt.Listen(dt => {
        _duration += dt;
        return;
      }
    );
    anim = root.view.ApplyEffectToEnemy("IceShard", carrier.position.value, this, 0.4f);
    Utils.PlayIceBossSound("CrystalIn");
    // Every hit triggers the crystal's hit animation; the result passes through unchanged.
    collect = carrier.hitProcessor.Affect(this, result => {
        anim.SetTrigger("hit");
        return result;
      }
    );
  }

  /// <summary>
  /// With regen, heals the underlying enemy by 0.35 × maxHp × elapsed / target. For example, 8 s of
  /// 16 on a 1000-HP enemy gives 0.35 × 1000 / 2 = 175.
  /// </summary>
  public override void ToSleep()
  {
    if (anim != null)
      anim.SendTriggerDelayed("end", 0.1f);
    base.ToSleep();
    if (regen)
      underlyingEnemy.ChangeHp(0.35f * underlyingEnemy.maxHp.value / (_targetDuartion / _duration));
    Utils.PlayIceBossSound("CrystalCrash");
  }
}

public class EmbraceAction : BattleAction
{
  Unit caster;
  float duration;
  int swapCount;
  float swapDuration;
  List<string> enemesToSpawn = new List<string>();

  public EmbraceAction(Unit _caster, List<string> toSpawn, float _duration, int _swapCount, float _swapDuration)
  {
    caster = _caster;
    enemesToSpawn = toSpawn;
    duration = _duration;
    swapCount = _swapCount;
    swapDuration = _swapDuration;
  }

  public override bool sequential { get { return true; } }

  public override IEnumerator ApplyCoro(InstanceController ic)
  {

    // The caster's view and game object are saved before the unit is lifted from its slot.
    UnitView unitView = ic.view.FindEnemyNode(caster);
    GameObject tempEnemyGameOBject = unitView.enemyView.gameObject;
    unitView.enemyView.SendTrigger("cast_in");
    // Any existing DeathAnimation, or a new one, is put back after every other effect is cleared
    // and the caster is put to sleep.
    DeathAnimation deathAnim = caster.effects.OfType<DeathAnimation>().FirstOrDefault();
    caster.effects.Clear();
    caster.ToSleep();
    caster.effects.Add(deathAnim ?? new DeathAnimation());
    // Frees the slot and detaches the view, so the crystal can be summoned in the caster's place.
    ic.enemies.LiftEnemyFromSlot(caster);
    unitView.MakeOrphan();
    MonsterInformation crystal = GameData.GetMonster("Crystal").Copy();
    crystal.level = caster.mi.level;
    // The central crystal regenerates the caster, holds a ReplaceSelf that points back to it, and
    // starts charging its first active ability.
    yield return new Actions.SummonToSlot {
      mi = crystal, 
      slot = caster.position.value, 
      processor = u => {
        u.mi.summoned = true;
        u.effects.Add(new CrystalEffect(caster, duration, true));
        u.effects.Add(new ReplaceSelf{replacement = caster});
        u.StartAbilityCharge(u.mi.activeAbilities.First().Clone());
      }, 
      postDelay = 0.3f
    };
    yield return new BattleWait(0.15f);
    tempEnemyGameOBject.SetActive(false);
    // The two slots other than the caster's: a caster in slot 1 gives {0, 2}.
    int[] otherSlots = ((IEnumerable<int>) Enumerable.Range(0, 3)).Where(i => i != caster.position.value).ToArray();
    for (int i = 0; i < 2; ++i)
    {
      // Copies i for the closure, so each processor reads its own enemesToSpawn entry.
      int index = i;
      MonsterInformation crystalCopy = crystal.Copy();
      crystalCopy.level = caster.mi.level;
      yield return new Actions.SummonToSlot {
        mi = crystalCopy, 
        slot = otherSlots[index], 
        processor = u => {
          u.mi.summoned = true;
          u.effects.Add(new CrystalEffect(null, duration));
          // Each side crystal's replacement is a newly generated monster named by enemesToSpawn,
          // at the caster's level. The list needs at least two names.
          Unit unit = ic.enemies.GenerateMonster(GameData.GetMonster(enemesToSpawn[index]).Clone(), false, caster.mi.level);
          unit.mi.summoned = true;
          u.effects.Add(new ReplaceSelf {
            replacement = unit, 
            host = caster
          });
          // When the caster falls asleep, this side crystal receives an EnemyDeath.
          u.collect = caster.fellAsleep.Listen(() => ic.PushCommand(new Actions.EnemyDeath(u), false, false, false));
          u.StartAbilityCharge(u.mi.activeAbilities.First().Clone());
        }, 
        postDelay = 0f
      };
    }
    yield return new BattleWait(0.5);
    // Uses swapDuration as the swap speed during the shuffle, then sets it back to 0.5.
    ic.swapSpeed = swapDuration;
    for (int i = 0; i < swapCount; ++i)
    {
      List<int> slots = Enumerable.Range(0, 3).ToList();
      // Each pass swaps two slots picked by the battle random, waiting swapDuration + 0.05 s
      // between swaps.
      int first = slots.RandomElement(ic.random, true);
      int second = slots.RandomElement(ic.random, true);
      yield return new Actions.SwapTwoAction {
        slot1 = first, 
        slot2 = second
      };
      yield return new BattleWait(swapDuration + 0.05f);
    }
    ic.swapSpeed = 0.5f;
  }
}

[Serializable]
public class ColdEmbrace : EnemyEffect
{
  [AbilityAttrib(0)]
  public List<float> hpTriggers = new List<float>();

  [AbilityAttrib(1)]
  public List<string> enemesToSpawn = new List<string>();

  /// <summary>
  /// Passed to EmbraceAction as the crystals' target duration.
  /// </summary>
  public float crystalDuration = 16f;

  [AbilityAttrib(3)]
  public List<int> swapCounts = new List<int>();

  [AbilityAttrib(4)]
  public List<float> swapDurations = new List<float>();

  /// <summary>
  /// Indexes hpTriggers, swapCounts and swapDurations together.
  /// </summary>
  public int triggerCounter;

  public override void Spread()
  {
    base.Spread();
    Utils.PlayIceBossSound("IceBossIntro");
    // Fires when relative HP is at or below the current threshold but above 0.02. With thresholds
    // [0.66, 0.33], the first encasement comes at 66%. The first trigger resets charge and
    // advances the counter. The second swaps IceClaw for IceClaw2 plus ColdEmbraceActive, clears
    // the casting ability and sleeps.
    collect = carrier.hpRelative.When(hp => hp <= hpTriggers[triggerCounter] && hp > 0.02f).Listen(() => {
      root.PushCommand(new EmbraceAction(carrier, enemesToSpawn, crystalDuration, swapCounts[triggerCounter], swapDurations[triggerCounter]));
      if (triggerCounter < 1)
      {
        carrier.charge.value = 0.0f;
        ++triggerCounter;
      }
      else
      {
        carrier.GiveAbility("IceClaw2");
        carrier.GiveAbility("ColdEmbraceActive");
        carrier.mi.activeAbilities.Remove((e => e.id == "IceClaw"));
        carrier.abilities.Remove((e => e.id == "IceClaw"));
        carrier.castingAbility.value = null;
        ToSleep();
      }
      Logger.Say("Triger Counter {0}", triggerCounter);
    });
    // Stored on the carrier's collect rather than the effect's. Plays the boss's leave trigger
    // once the player is dead.
    carrier.collect = root.player.dead.Where(val => val).Listen(() => {
        root.PushCommand(new Actions.PlayAnimatorTrigger(root.view.FindEnemyNode(carrier).enemyView.GetAnimator(), "leave", 0.1f, 2.5f));
      }
    );
  }
}

public class EmbraceAction2 : BattleAction
{
  Unit caster;
  List<string> enemesToSpawn = new List<string>();
  string monsterName;

  public EmbraceAction2(Unit _caster, List<string> toSpawn, string monster)
  {
    caster = _caster;
    enemesToSpawn = toSpawn;
    monsterName = monster;
  }

  public override bool sequential { get { return true; } }

  public override bool timeBlocking { get => true; }

  public override IEnumerator ApplyCoro(InstanceController ic)
  {
    // A single MonsterInformation copy is shared by both summoned crystals.
    MonsterInformation crystal = GameData.GetMonster(monsterName).Copy();
    crystal.level = caster.mi.level;
    int[] otherSlots = ((IEnumerable<int>) Enumerable.Range(0, 3)).Where(i => i != caster.position.value).ToArray();
    for (int i = 0; i < 2; ++i)
    {
      int index = i;
      yield return new Actions.SummonToSlot {
        mi = crystal, 
        slot = otherSlots[index], 
        processor = u => {
          u.mi.summoned = true;
          // These crystals carry no underlying enemy and a zero target duration, and they do not
          // regenerate.
          u.effects.Add(new CrystalEffect(null, 0f));
          MonsterInformation monsterType = GameData.GetMonster(enemesToSpawn[index]).Copy();
          Unit unit = ic.enemies.GenerateMonster(monsterType, false, caster.mi.level);
          unit.mi.summoned = true;
          ReplaceSelf replaceEffect = new ReplaceSelf{replacement = unit, host = caster};
          u.effects.Add(replaceEffect);
          // When a hit leaves the crystal at 0 HP or below, its ReplaceSelf effect is removed.
          u.collect = u.hitReceived.Listen(() => {
            if (u.hp.value <= 0.0)
              u.effects.Remove(replaceEffect);
          });
          // When the caster falls asleep, each crystal receives an EnemyDeath.
          u.collect = caster.fellAsleep.Listen(() => ic.PushCommand(new Actions.EnemyDeath(u), false, false, false));
        }, 
        postDelay = 0f
      };
    }
  }
}
