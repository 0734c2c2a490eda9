using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Adds a bubble view and a hit filter on top of the Invulnerability base; any hit not sourced from
/// weapon damage is zeroed and marked unsuccessful, while weapon hits pass through with their
/// damage intact.
/// </summary>
[Serializable]
public class AbilityInvulnerability : Invulnerability
{	
    /// <summary>
    /// Set in Spread and read by the hit filter and by ToSleep, so Spread has to run before either
    /// of them uses it.
    /// </summary>
    private IEffectViewProxy anim;

    public override void Spread()
    {
        base.Spread();
        
        // The bubble is placed at the carrier's current slot index, and this effect instance is
        // passed along with it.
        anim = root.view.ApplyEffectToEnemy("Invincible_bubble", carrier.position.value, this, 1.5f);
        
        // The delegate receives each incoming HitResult and must return it, modified or not; the
        // filter is registered on the carrier's hitProcessor keyed by this effect.
        carrier.hitProcessor.Affect(this, delegate(HitResult hit)
        {
            // Only non-weapon sources are blocked. A weapon hit skips the whole block and keeps
            // its damage, but still reaches the hit trigger below.
            if (hit.info.sourceDamage != sourceHitDamage.weapon)
            {
                hit.damage = 0;
                hit.succesful = false;
                
                // The tutorial prompt is sent only for a blocked hit that is neither id "Grenade"
                // nor a damage-over-time tick. A grenade or a burning tick is blocked silently
                // apart from the immune marker.
                if (hit.info.id != "Grenade" && hit.info.dotType == DotEffectType.None) 
                {
                    root.root.tutorialCustomTrigger.tutorialStreams["InvulnerabilityExplain2"].Send();
                }

                root.view.ShowImmuneEffect(1, carrier.position.value, 0);
            }
            
            // Runs for every hit, blocked or not, so the bubble animates even when weapon damage
            // goes through.
            anim.SetTrigger("hit");

            return hit;
        });
    }

    public override void ToSleep()
    {
        base.ToSleep();
        
        // No null check here, unlike FullInvulnerability.ToSleep; this relies on Spread having
        // already created the view.
        anim.SetTrigger("expire");
    }
}
/// <summary>
/// Blocks every hit regardless of source. When there are no enemies, Spread returns after the base
/// call, so neither the bubble nor the filter is created and anim stays null.
/// </summary>
[Serializable]
public class FullInvulnerability : EnemyEffect
{	
    private IEffectViewProxy anim;
    
    public override void Spread()
    {
        base.Spread();
        // The early return leaves anim unset, which is why ToSleep checks it for null.
        if (root.enemies.count == 0)
        {
            return;
        }
        
        anim = root.view.ApplyEffectToEnemy("Invincible_bubble", carrier.position.value, this, 1.5f);
        
        carrier.hitProcessor.Affect(this, delegate(HitResult hit)
        {
            hit.damage = 0;
            hit.succesful = false;

            // The tutorial branch runs only while the "InvulnerabilityExplain2" flag is still
            // false, and only for hits that are not damage-over-time.
            if (!root.root.tutorialCustomTrigger.tutorials["InvulnerabilityExplain2"])
            {
                if (hit.info.dotType == DotEffectType.None)
                {
                    root.root.tutorialCustomTrigger.tutorialStreams["InvulnerabilityExplain2"].Send();

                    // Brings the bubbled enemy to the front. For example, a carrier in slot 2
                    // pushes a SwapTwoAction between slot 2 and slot 0; a carrier already in slot
                    // 0 pushes nothing.
                    if (carrier.position.value != 0)
                    {
                        root.PushCommand(new Actions.SwapTwoAction
                        {
                            slot1 = carrier.position.value,
                            slot2 = 0
                        }, true, true, false);
                    }
                }
            }

            // Hit trigger, sound and immune marker run on every hit, including the ones that took
            // the tutorial branch.
            anim.SetTrigger("hit");
            SoundManager.PlayBattleSound("Bubble_Hit");
            root.view.ShowImmuneEffect(1, carrier.position.value, 0);

            return hit;
        });
    }

    public override void ToSleep()
    {
        base.ToSleep();
        
        // Guards the case where Spread returned early with no enemies. The burst sound plays
        // either way.
        if (anim != null)
            anim.SetTrigger("expire");
        SoundManager.PlayBattleSound("Bubble_burst");
    }
}
/// <summary>
/// Marks the carrier as stunned through its stunned cell, keyed by this effect, and assigns the
/// view returned by ShowStun to collect.
/// </summary>
[Serializable]
public class Stun : EnemyEffect
{
    public override CollorType collor => CollorType.Purple;

    public override void Spread()
    {
        base.Spread();

        carrier.stunned.Affect(this, true);
        collect = root.view.ShowStun(carrier);
    }

    public override void ToSleep()
    {
        base.ToSleep();
    }
}
/// <summary>
/// Hidden from the player. While active, every Interrupt action being prepared that lists this
/// carrier among its enemies gets 100 more power; for example, power 30 becomes 130.
/// </summary>
[Serializable]
public class AntiStun : EnemyEffect
{	
    /// <summary>
    /// A new StaticCell holding false is built on each access, so the effect never shows in the
    /// player-facing display.
    /// </summary>
    public override ICell<bool> visibleToPlayer => new StaticCell<bool>(false);
    
    public override void Spread()
    {
        base.Spread();
        
        // The listener is not assigned to collect, unlike most subscriptions in this file.
        root.ActionsOfTypePreparing<Actions.Interrupt>().Listen(act =>
        {
            if (act.enemy.Any(e => e == carrier))
            {
                act.power += 100;
            }
        });
    }
}
/// <summary>
/// AntiFreeze, and AntiFire and AntiPurge after it, carry no behaviour here beyond being hidden
/// from the player.
/// </summary>
[Serializable]
public class AntiFreeze : EnemyEffect
{	
    public override ICell<bool> visibleToPlayer => new StaticCell<bool>(false);
}
[Serializable]
public class AntiFire : EnemyEffect
{	
    public override ICell<bool> visibleToPlayer => new StaticCell<bool>(false);
}
[Serializable]
public class AntiPurge : EnemyEffect
{	
    public override ICell<bool> visibleToPlayer => new StaticCell<bool>(false);
}
/// <summary>
/// Hidden from the player. Lowers the crit chance of each incoming hit by 100 before the hit is
/// resolved; for example, 25 becomes -75.
/// </summary>
[Serializable]
public class AntiCrit : EnemyEffect
{	
    public override ICell<bool> visibleToPlayer => new StaticCell<bool>(false);
    
    public override void Spread()
    {
        base.Spread();
        
        carrier.hitProcessor.Affect(this, delegate(HitResult hit)
        {
            hit.info.critChance -= 100;

            return hit;
        });
    }
}
/// <summary>
/// Works like Stun but also plays the default sound, uses the frost view, and reports a blue color
/// instead of purple.
/// </summary>
[Serializable]
public class Freeze : EnemyEffect
{	
    public override CollorType collor => CollorType.Blue;

    public override void Spread()
    {
        base.Spread();
        
        PlayDefaultSound();
        carrier.stunned.Affect(this, true);
        collect = root.view.ShowFrost(carrier);
    }

    public override void ToSleep()
    {
        base.ToSleep();
    }
}
/// <summary>
/// Only sets the carrier's stunned cell. No view or sound is attached.
/// </summary>
[Serializable]
public class VegetalityEffect : EnemyEffect
{	
    public override void Spread()
    {
        base.Spread();

        carrier.stunned.Affect(this, true);
    }
}
/// <summary>
/// Each time the carrier receives a purple hit carrying neither the "Freeze" nor the "Interrupt"
/// mark, the carrier activates its ability. A purple hit marked "Freeze" does nothing.
/// </summary>
[Serializable]
public class ElectroManiac : EnemyEffect
{	
    public override void Spread()
    {
        base.Spread();
        
        collect = carrier.hitReceived.Listen(val =>
        {
            if (val.info.color == CollorType.Purple && !val.info.marks.ContainsAny("Freeze", "Interrupt"))
            {
                carrier.ActivateAbility();
            }
        });
    }
}
/// <summary>
/// Applies modifier to the carrier's effectResist cell, keyed by this effect. The default is 0.5.
/// </summary>
[Serializable]
public class ElectrifyEffect : EnemyEffect
{	
    [IsPercentValue]
    [AbilityAttrib(0)]
    public float modifier = 0.5f;

    public override void Spread()
    {
        base.Spread();

        collect = carrier.effectResist.Affect(this, modifier);
    }
}
/// <summary>
/// The carrier activates its ability whenever another enemy dies. The val != carrier test keeps its
/// own death from triggering it.
/// </summary>
[Serializable]
public class Revenge : EnemyEffect
{	
    public override void Spread()
    {
        base.Spread();
        
        collect = root.enemies.enemyDead.Listen(val =>
        {
            if (val != carrier)
            {
                carrier.ActivateAbility();
            }
        });
    }
}
/// <summary>
/// Acts on confirmed hits rather than through hitProcessor. It mutates the hit in place, so
/// pet-sourced hits on this carrier end at zero damage and unsuccessful.
/// </summary>
[Serializable]
public class Ugly : EnemyEffect 
{	
    public override void Spread()
    {
        base.Spread();

        collect = root.hitConfirmed.Listen(val => 
        {
            if (val.unit == carrier && val.info.sourceDamage == sourceHitDamage.Pets)
            {
                val.damage = 0;
                val.succesful = false;
            }
        });
    }
}
/// <summary>
/// For confirmed weapon-sourced hits on this carrier, damage is scaled by modifier; with 0.5, a hit
/// of 80 becomes 40. Hits from other sources are unaffected.
/// </summary>
[Serializable]
public class SpellDamageReduction : EnemyEffect
{
    [IsPercentValue]
    [AbilityAttrib(0)]
    public float modifier = 0.5f;

    public override void Spread()
    {
        base.Spread();

        collect = root.hitConfirmed.Listen(val =>
        {
            if (val.unit == carrier && val.info.sourceDamage == sourceHitDamage.weapon)
            {
                val.damage *= modifier;
            }
        });
    }
}
/// <summary>
/// When the carrier dies, the first EvilPotion among its abilities is set up for this carrier and
/// battle, and its Activate coroutine runs on monsterExecuter. The carrier is expected to hold such
/// an ability.
/// </summary>
[Serializable]
public class DeathWill : EnemyEffect
{	
    [IsPercentValue]
    [AbilityAttrib(0)]
    public float modifier = 0.5f;

    public override void Spread()
    {
        base.Spread();

        collect = carrier.dead.Listen(() =>
        {
            var pot = carrier.abilities.FirstOrDefault(val => val is EnemyAbilities.EvilPotion) as EnemyAbilities.EvilPotion;
            pot.Setup(carrier, root);
            root.monsterExecuter.Execute(pot.Activate(carrier, root));
        });
    }
}
/// <summary>
/// Same flow as DeathWill, but the potion is picked by id "EvilPotionBoss" and then cast. The
/// ability with that id has to be an EvilPotion.
/// </summary>
[Serializable]
public class DeathWillBoss : EnemyEffect
{	
    [IsPercentValue]
    [AbilityAttrib(0)]
    public float modifier = 0.5f;

    public override void Spread()
    {
        base.Spread();

        collect = carrier.dead.Listen(() =>
        {
            var pot = carrier.abilities.FirstOrDefault(val => val.id == "EvilPotionBoss") as EnemyAbilities.EvilPotion;
            pot.Setup(carrier, root);
            root.monsterExecuter.Execute(pot.Activate(carrier, root));
        });
    }
}
/// <summary>
/// After each completed DamagePlayer whose source is this carrier, the carrier is healed by
/// finalDamage times hpCoeff; for example, 50 damage times 0.3 heals 15.
/// </summary>
[Serializable]
public class LifeLeech : EnemyEffect
{	
    [IsPercentValue]
    [AbilityAttrib(0)]
    public float hpCoeff = 0.3f;

    public override void Spread()
    {
        base.Spread();

        collect = root.actionDone
            .Where(val => val is Actions.DamagePlayer)
            .Listen(val =>
            {
                // The Where above already filters by type; the pattern match is repeated here to
                // get a typed variable for the source check.
                if (val is Actions.DamagePlayer dm && dm.source == carrier)
                {
                    float hp = dm.finalDamage * hpCoeff;
                    root.PushCommand(new Actions.HealEnemies{enemies = Utils.Lift(carrier), hp = hp});
                    root.view.ApplyEffectToEnemy("LifeSteal", carrier.position.value, 2.7f);
                    PlayDefaultSound();
                }
            });
    }

    /// <summary>
    /// The description is filled with the value from GetDamage, an estimate of the heal per attack.
    /// </summary>
    public override string filledDescription => description.CustomDiscription(Utils.Lift(GetDamage()));
    
    /// <summary>
    /// Multiplies the first Damage ability's damageCoeff by baseMobDamage, hpCoeff,
    /// outcomeDamageBoost, damageMult and damageLevelCoef. For example, 1 x 100 x 0.3 x 1 x 1 x 1
    /// gives 30. It returns 0 when there is no carrier or no active Damage ability.
    /// </summary>
    private float GetDamage()
    {
        if (carrier != null)
        {
            if (carrier.mi.activeAbilities.OfType<EnemyAbilities.Damage>().Any())
            {
                var abil = carrier.mi.activeAbilities.OfType<EnemyAbilities.Damage>().FirstOrDefault();
                return abil.damageCoeff * GameData.instance.battleDesign.baseMobDamage * hpCoeff * carrier.outcomeDamageBoost.value * carrier.mi.damageMult * carrier.mi.damageLevelCoef;
            }
        }
        return 0;
    }
}
/// <summary>
/// Like LifeLeech, but the heal of finalDamage times healCoeff.value goes to every enemy in
/// aliveEnemies. The heal number is shown only on the carrier's node, and only if that node is
/// found.
/// </summary>
[Serializable]
public class LifeLeechAoe : EnemyEffect
{	
    [IsPercentValue]
    [AbilityAttrib(0)]
    public Stats.HealPercent healCoeff = new Stats.HealPercent();
    
    public override void Spread()
    {
        base.Spread();

        collect = root.actionDone
            .Where(val => val is Actions.DamagePlayer)
            .Listen(val =>
                    {
                        if (val is Actions.DamagePlayer dm && dm.source == carrier)
                        {
                            float hp = dm.finalDamage * healCoeff.value;
                            root.PushCommand(new Actions.HealEnemies { enemies = root.enemies.aliveEnemies, hp = hp });

                            var node = root.view.FindEnemyNode(carrier);
                            if (node != null)
                            {
                                node.ShowHeal(hp);
                            }
                        }
                    });
    }     
}
/// <summary>
/// Instead of a per-hit filter, this changes the player's damageToMonstersMultiplier, keyed by this
/// effect. damageReduction is 0 unless set by data.
/// </summary>
[Serializable]
public class DamageReductionEnemyEffect : EnemyEffect
{
    public float damageReduction;
    
    public override void Spread()
    {
        base.Spread();
        
        root.player.damageToMonstersMultiplier.Affect(this, damageReduction);
    }
}
/// <summary>
/// Removes the damageReduce share of each hit on the carrier; at 0.2, a hit of 100 becomes 80.
/// </summary>
[Serializable]
public class DefenceStance : EnemyEffect
{	
    [IsPercentValue]
    [AbilityAttrib(0)]
    public float damageReduce = 0.2f;

    public override void Spread()
    {
        base.Spread();

        collect = carrier.hitProcessor.Affect(this, result =>
        {
            float reduce = damageReduce * result.damage;
            result.damage -= reduce;
            return result;
        });
    }
}
/// <summary>
/// The filter is keyed by a DurationAffect built from duration rather than by this effect.
/// </summary>
[Serializable]
public class DeflectEffect : EnemyEffect
{
    [IsPercentValue]
    [AbilityAttrib(0)]
    public float damagePercent = 0.05f;
    
    public override void Spread()
    {
        base.Spread();
        
        collect = carrier.hitProcessor.Affect(new DurationAffect(duration, root), 
        result =>
        {
            // Non-weapon hits are returned unchanged.
            if (result.info.sourceDamage != sourceHitDamage.weapon)
            {
                return result;
            }
            
            // For a weapon hit of 200 at 0.05, 10 is removed from the hit, 190 lands on the
            // carrier, and a DamagePlayer of 10 is pushed back at the player.
            float reduce = damagePercent * result.damage;
            result.damage -= reduce;

            var dmgAction = new Actions.DamagePlayer
            {
                damage = reduce,
            };
            
            root.PushCommand(dmgAction);
            return result;
        });
    }
}
/// <summary>
/// When the carrier dies, each other alive enemy may be purged and is then healed by its maxHp
/// times healAmount; at 1, an enemy with 300 maxHp is healed 300.
/// </summary>
[Serializable]
public class StayAlive : EnemyEffect
{	
    [IsPercentValue]
    [AbilityAttrib(0)]
    public float healAmount = 1;
    
    [IsPercentValue]
    [AbilityAttrib(1)]
    public float purgeChance = 1;

    private OnceEmptyStream stream = new OnceEmptyStream();

    public override void Spread()
    {
        base.Spread();

        collect = carrier.dead.Listen(() => 
        {
            foreach (var enemy in root.enemies.aliveEnemies.Where(val => val != carrier))
            {
                // The purge roll is made separately for each enemy, by comparing purgeChance with
                // root.randomValue. The heal below runs whether or not the purge happened.
                if (purgeChance > root.randomValue)
                {
                    enemy.Clean();
                }

                var heal = new Actions.HealEnemies
                {
                    enemies = Utils.Lift(enemy),
                    hp = enemy.maxHp.value * healAmount
                };

                root.PushCommand(heal);
            }
        });
    }
}
/// <summary>
/// Holds two one-shot reactions, and each ends with ToSleep. The first fires when relative hp first
/// reaches hpTrigger or below; at 0.5 and 200 maxHp, that is a drop to 100 hp or less.
/// </summary>
[Serializable]
public class KeepLaughing : EnemyEffect
{
    [IsPercentValue]
    [AbilityAttrib(0)]
    public float hpTrigger = 0.5f;

    private OnceEmptyStream stream = new OnceEmptyStream();
    
    public override void Spread()
    {
        base.Spread();
        
        collect = carrier.hpRelative.WhenOnce(val => val <= hpTrigger).Listen(()=>
        {
            if (!carrier.stunned.value)
            {
                // If the carrier is not stunned, it performs its first Joke ability.
                var evAb = carrier.abilities.FirstOrDefault(abil => abil is EnemyAbilities.Joke);
                carrier.Do(evAb);
            }

            ToSleep();
        });

        // If the carrier is not stunned just before death, every other enemy activates its
        // ability.
        collect = carrier.preDead.Listen(()=>
        {
            if (!carrier.stunned.value)
            {
                root.enemies.EveryOneButNotThis(carrier).ForEach(val => val.ActivateAbility());
            }

            ToSleep();
        });
    }
}
/// <summary>
/// Hidden from the player. The first time relative hp reaches hpTrigger or below, Prepare runs on
/// monsterExecuter with this effect passed in.
/// </summary>
[Serializable]
public class EnemyPhase : EnemyEffect
{
    [IsPercentValue]
    [AbilityAttrib(0)]
    public float hpTrigger = 0.5f;

    [AbilityAttrib(1)]
    public string effect;

    [AbilityAttrib(2)]
    public List<string> ability = new List<string>();

    [AbilityAttrib(3)]
    public string replaceAbility;
    
    public override ICell<bool> visibleToPlayer => new StaticCell<bool>(false);
    public override int maxDublicates => 2;
    
    public override void Spread()
    {
        base.Spread();
        
        collect = carrier.hpRelative.WhenOnce(val => val <= hpTrigger).Listen(() =>
        {
            root.monsterExecuter.Execute(Prepare(), this);
        });
    }

    /// <summary>
    /// Waits 0.3, cleans the carrier, moves it to slot 0 if needed, clones the optional effect and
    /// replacement-ability templates, and pushes one PhaseAction that carries them together with
    /// the ability id list.
    /// </summary>
    public System.Collections.IEnumerator Prepare()
    {
        yield return new BattleWait(0.3f);

        carrier.Clean();
        
        if (carrier.position.value != 0)
        {
            root.enemies.Swap(carrier.position.value, 0, false, false);
        }
        
        EnemyEffect effectState = null;
        if (!string.IsNullOrEmpty(effect))
        {
            // An empty or null id leaves effectState null. A non-empty id has to match a template
            // in enemyEffects, because Clone is called on the lookup result.
            effectState = root.root.gameData.enemyEffects.FirstOrDefault(a => a.id == effect).Clone();
        }
             
        EnemyAbility replaceAbil = null;
        if (!string.IsNullOrEmpty(replaceAbility))
        { 
            // The same rule applies to replaceAbility and enemyAbilities.
            replaceAbil = root.root.gameData.enemyAbilities.FirstOrDefault(val => val.id == replaceAbility).Clone();
        }
        
        root.PushCommand(new Actions.PhaseAction{mobability = ability, who = carrier, ability = replaceAbil, postMortem = false, effect = effectState});
    }
}
/// <summary>
/// An ability that rebuilds its user. It clears the user's abilities and passives, puts to sleep
/// effects whose ids are listed in removeEffects, then adds cloned abilities, effects and passives
/// by id. Effects not removed here stay in place.
/// </summary>
[Serializable]
public class ReplaceAbility : EnemyAbility
{
    [AbilityAttrib(0)]
    public List<string> newEffects;

    [AbilityAttrib(1)]
    public List<string> newAbilities;
    
    [AbilityAttrib(2)]
    public List<string> newPassive;

    [AbilityAttrib(3)]
    public List<string> removeEffects;
    
    public override System.Collections.IEnumerator Activate(Unit e, InstanceController ic)
    {
        e.abilities.Clear();
        e.passives.Clear();
        
        if (removeEffects != null)
        {
            // Iterates a ToList snapshot, so the effect list can change while effects go to sleep.
            foreach(var eff in e.effects.ToList())
            {
                if (removeEffects.Contains(eff.id))
                {
                    eff.ToSleep();
                }
            }
        }
        
        if (newAbilities != null)
        {
            foreach (var abil in newAbilities)
            {
                // An id already present is skipped, and an id missing from gameData is skipped
                // silently.
                if (e.abilities.FirstOrDefault(a => a.id == abil) != null)
                    continue;

                var ab = ic.root.gameData.enemyAbilities.FirstOrDefault(a => a.id == abil);
                if (ab != null)
                    e.AddAbility(ab.Clone ());
            }
        }

        if (newEffects != null)
        {
            foreach (var ef in newEffects)
            {
                // New effects are checked against e.effects, which is not cleared above, so
                // effects the unit already has are not added twice.
                if (e.effects.FirstOrDefault(eff => eff.id == ef) != null)
                    continue;
                
                var template = ic.root.gameData.enemyEffects.FirstOrDefault(a => a.id == ef);
                if (template != null)
                    e.PushEffect(template.Clone ());
            }
        }

        if (newPassive != null)
        {
            foreach (var ef in newPassive)
            {
                // The passive presence check also looks in e.effects.
                if (e.effects.FirstOrDefault(eff => eff.id == ef) != null)
                    continue;
                
                var template = ic.root.gameData.enemyEffects.FirstOrDefault(a => a.id == ef);
                if (template != null)
                    e.PushPassive(template.Clone());
            }
        }

        // All of the work happens on the first step of the coroutine, with no waiting.
        yield break;
    }
}
/// <summary>
/// Cleans the carrier, then adds a damage-reducing hit filter with animation and sound, pushes
/// linked immunity effects, and starts the form-in animation. Any change to the carrier's slot ends
/// the effect.
/// </summary>
[Serializable]
public class TurtleEffect : SwapBlockerEffect
{	
    [IsPercentValue]
    [AbilityAttrib(0)]
    public float damageReduce = 0.2f;

    [AbilityAttrib(1)]
    public List<string> immuns;
    
    private IEffectViewProxy anim;

    public override void Spread()
    {
        base.Spread();

        // Clean runs before the immunity effects are pushed below, so it does not strip them.
        carrier.Clean();

        Utils.PlaySwampBossSound("SwampTurtleIN");
        collect = carrier.hitProcessor.Affect(this, result =>
        {
            float reduce = damageReduce * result.damage;
            result.damage -= reduce;

            if (anim != null)
                anim.SetTrigger("hit");

            Utils.PlaySwampBossSound("SwampTurtleHit");
            return result;
        });

        // Any position update, such as a swap, puts the shell to sleep.
        collect = carrier.position.ListenUpdates(val => ToSleep());

        if (immuns != null)
            foreach (var immune in immuns)
            {
                // Each id in immuns has to exist in enemyEffects, since its clone is used
                // directly.
                var effect = root.root.gameData.enemyEffects.FirstOrDefault(a => a.id == immune).Clone();

                // Marked non-purgeable and not positive before being pushed, so the copy carries
                // these flags from the start.
                effect.canBePurged = false;
                effect.isPositive = false;
                carrier.PushEffect(effect);

                // Each immunity is put to sleep when this effect falls asleep.
                collect = fellAsleep.Listen(() =>
                {
                    effect.ToSleep();
                });
            }
        
        root.whatevewExecuter.Execute(FormIn());
        // If the carrier has no view node yet, the shield view is created after the first
        // completed action; otherwise it is created now.
        if (root.view.GetEnemyNode(carrier) == null)
            collect = root.actionDone.FirstOnly().Listen(Subscribe);
        else
            Subscribe();
    }
    
    /// <summary>
    /// Creates the shield view at the carrier's slot. On death the view is recycled and cleared, so
    /// a later ToSleep skips its end trigger.
    /// </summary>
    void Subscribe()  
    {
        anim = root.view.ApplyEffectToEnemy("turtle_shield", carrier.position.value, this, 0.3f);
        
        collect = carrier.dead.Listen(() =>
        {
            if (anim != null)
            {
                anim.Recycle();
            }

            anim = null;
        });
    }

    /// <summary>
    /// After the 0.6 wait, any pending formOut trigger is reset so it cannot override formIn. The
    /// node lookup assumes the carrier has a view by then.
    /// </summary>
    IEnumerator FormIn()
    {
        yield return root.view.GetWait(0.6f);
        var node = root.view.FindEnemyNode(carrier).enemyView as EnemyNode;
        node.animator.ResetTrigger("formOut");
        node.SendTrigger("formIn");
    }
    
    /// <summary>
    /// The end trigger and the out sound are issued before the base sleep.
    /// </summary>
    public override void ToSleep()
    {
        if (anim != null)
            anim.SetTrigger("end");

        Utils.PlaySwampBossSound("SwampTurtleOut");
        base.ToSleep();
    }
}
/// <summary>
/// Holds only a damageReduce value and adds no behaviour of its own.
/// </summary>
[Serializable]
public class TurtleEffectEmpty : EnemyEffect
{	
    [IsPercentValue]
    [AbilityAttrib(0)]
    public float damageReduce = 0.2f;
}
/// <summary>
/// Hidden from the player. The first time relative hp reaches hpTrigger or below (0.2 by default),
/// a clone of the ability with id enemyAbility starts charging. That id has to exist in
/// enemyAbilities.
/// </summary>
[Serializable]
public class TriggerEffect : EnemyEffect
{	
    [IsPercentValue]
    [AbilityAttrib(0)]
    public float hpTrigger = 0.2f;
    
    [AbilityAttrib(1)]
    public string enemyAbility;
    
    public override ICell<bool> visibleToPlayer => new StaticCell<bool>(false);
    
    public override void Spread()
    {
        base.Spread();

        collect = carrier.hpRelative.WhenOnce(val => val <= hpTrigger).Listen(() =>
        {
            var abil = root.root.gameData.enemyAbilities.FirstOrDefault(val => val.id == enemyAbility).Clone();
            carrier.StartAbilityCharge(abil);
        });
    }
}
/// <summary>
/// Hidden from the player. Spread only starts Delay on monsterExecuter; all the wiring below
/// happens inside that coroutine.
/// </summary>
[Serializable]
public class SwampBossAnimationController : EnemyEffect
{	
    [IsPercentValue]
    [AbilityAttrib(0)]
    public float hpTrigger = 0.2f;
    
    private IEffectViewProxy animPreDeath;
    
    public override ICell<bool> visibleToPlayer => new StaticCell<bool>(false);
    
    public override void Spread()
    {
        base.Spread();

        root.monsterExecuter.Execute(Delay(), this);
    }

    private IEnumerator Delay()
    {
        Utils.PlaySwampBossSound("SwampBossIntro");
        // Nothing is wired until the first completed action. The node lookup right after also
        // depends on the carrier's view existing by then.
        yield return new WaitForStreamEvent(root.actionDone.FirstOnly());
        // Sets timeBeforeDeathWindow to 2, keyed by this effect.
        collect = root.timeBeforeDeathWindow.Affect(this, 2);
        var node = root.view.FindEnemyNode(carrier).enemyView as EnemyNode;
        
        // On the carrier's EnemyDeath, the malfunction view is recycled, the death effect is shown
        // and the carrier is cleaned. Other pushed actions are checked as MobAbility from this
        // carrier.
        collect = root.pushedAction.Listen(val => 
        {
            if (val is Actions.EnemyDeath death && death.subject == carrier)
            {
                if (animPreDeath != null)
                {
                    animPreDeath.Recycle();
                }

                root.view.ApplyEffectToEnemy("swamp_boss_death_fx", carrier.position.value, this, 0);
                carrier.Clean();
                return;
            }
            
            if (!(val is Actions.MobAbility abilVal) || abilVal.who != carrier)
            {
                return;
            }
            
            var abil = abilVal.ability;
            
            // A Summon ability gets delay 1. A Chainsaw ability uses the "attack" trigger, and
            // every other ability uses "cast".
            if (abil is EnemyAbilities.Summon)
            {
                abil.delay = 1;
            }

            if (abil is EnemyAbilities.Chainsaw)
            {
                node.attackTrigger = "attack";
            }
            else
            {
                node.attackTrigger = "cast";
            }
        });

        // Each completed PhaseAction sends formOut to the node, whichever unit it affected.
        collect = root.actionDone.Where(val => val is Actions.PhaseAction).Listen(() =>
        {
            node.SendTrigger("formOut");
        });

        // The first time relative hp reaches hpTrigger or below, this starts the pre-death
        // animation, the malfunction view and the idle sound.
        collect = carrier.hpRelative.WhenOnce(val => val <= hpTrigger).Listen(() =>
        {
            node.SendTrigger("preDeath");
            animPreDeath = root.view.ApplyEffectToEnemy("swamp_boss_malfunction", carrier.position.value, this, 0);
            
            Utils.PlaySwampBossSound("DeadlyIdle");
        });

        // Reacts only when the player's dead cell becomes true. It disables effects, plays the
        // boss win trigger and runs DeathMadness on the view.
        collect = root.player.dead.Where(val=> val).Listen(val=>
        {
            (root.view as VisualsManager).DisableEffects();
            
            node.SendTrigger("win");
            root.view.Execute(DeathMadness());
        });
    }

    /// <summary>
    /// Waits 0.3, applies the low_health effect, then runs three rounds 0.5 apart of squad damage
    /// effect, player hit and camera shake, for about 1.8 in total.
    /// </summary>
    IEnumerator DeathMadness()
    {
        yield return new BattleWait(0.3f);
        root.view.ApplyEffectToSquad("low_health", 0.3f, "null");

        for (int i = 0; i < 3; i++)
        {
            root.view.ApplyEffectToSquad("player_damage", 0.5f, "appear_strong"); 
            root.view.ShowPlayerHit(0);
            root.view.ShakeCamera(2);
            yield return new BattleWait(0.5f);
        }
    }
}
