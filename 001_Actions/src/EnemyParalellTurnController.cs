/*
 * Decides which ability each enemy starts charging. Bind wires every alive enemy in random order,
 * plus any that appear later, through Run. Run adds a unit to castQueue whenever it stops casting
 * and can cast, polling each monster tick while it cannot. ProcessQueue orders queued units by
 * role with a small random offset, picks an ability for each by a priority roll, role and attitude
 * rules, and then empties the queue. connections and castQueue are shared state that Bind and
 * Clear reset.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;

public class EnemyParalellTurnController : Organism<EnemyController, InstanceController>
{
    public ConnectionCollector connections = new ConnectionCollector();
    public List<Unit> castQueue = new List<Unit>();
    /// <summary>
    /// Shared modifier layered onto every unit's offense priority; each Attack cast started in
    /// ProcessQueue subtracts OffensivePriorityReduction from it, keyed to that unit's
    /// castingAbility.
    /// </summary>
    public AdditiveSubstance offensivePriority = new AdditiveSubstance();
    public EnemyParalellTurnController()
    {
    }

    public void Bind()
    {
        // Dropping old subscriptions first keeps a second Bind from wiring each enemy twice.
        connections.DisconnectAll();
        castQueue.Clear();
        var enemies = root.enemies.aliveEnemies.ToList();
        while (enemies.Count > 0)
        {
            var e = enemies.RandomElement(root.random);
            enemies.Remove(e);
            Run(e);
            root.root.logger.Log("Running monster : " + e.mi.id);
        }
        // Assigns abilities to whatever units Run queued while binding.
        ProcessQueue();
        connections.add = carrier.monsterAppered.Listen(val =>
        {
            Run(val);
            root.root.logger.Log("Running monster : " + val.mi.id);
        });
    }

    void Run(Unit e)
    {
        e.offensePriority.Affect(e, offensivePriority);
        // Per-unit handle for the polling subscription, captured by both lambdas so a new idle
        // notification cancels the previous poll.
        IDisposable canCastWaiting = null;
        connections.add = e.castingAbility.Bind(a =>
                                                {
                                                    // Only the change to not casting queues the unit; a
                                                    // non-null value means it is busy.
                                                    if(a != null)return;
                                                    if (canCastWaiting != null)
                                                    {
                                                        canCastWaiting.Dispose();
                                                    }
                                                    if (e.canCast)
                                                    {
                                                        castQueue.AddIfNotContains(e);
                                                    }
                                                    else
                                                    {
                                                        canCastWaiting = root.monsterDt.Listen(dt =>
                                                        {
                                                            // A dead unit ends its poll without being queued.
                                                            if (e.isDead || !e.isAlive)
                                                            {
                                                                canCastWaiting.Dispose();
                                                                canCastWaiting = null;
                                                                return;
                                                            }
                                                            if (e.canCast && e.castingAbility.value == null)
                                                            {
                                                                castQueue.AddIfNotContains(e);
                                                                canCastWaiting.Dispose();
                                                                canCastWaiting = null;
                                                            }
                                                        });
                                                    }
                                                });
    }

    public void ProcessQueue()
    {
        if (castQueue.Count == 0) return;
        // Sort key per unit is role value times 10 plus RandomRange(0, 2), so units order by role
        // and the offset only reorders units of the same role; role 1 gives a key from 10 to at
        // most 12.
        var roleRandom = new Dictionary<int,float>();
        foreach (Unit unit in castQueue)
        {
            roleRandom.Add(unit.GetHashCode(),(int)unit.mi.role * 10  + root.RandomRange(0, 2));
        }
        // Snapshot taken before any ability starts, used by the Support checks below.
        var enemiesInFight = root.enemies.aliveEnemies.ToList();
        var castQueueSorted = castQueue.OrderBy(val => roleRandom[val.GetHashCode()]);
        
        foreach (Unit unit in castQueueSorted)
        {
            // Recomputed each iteration, so abilities started for earlier units in this loop count
            // as casting.
            var castingAbility = root.enemies.aliveEnemies.Where(val => val.castingAbility.value != null).Select(val => val.castingAbility.value).ToList();
            var availableAbilities = unit.GetAvailableAbilities().ToList();
            var isAnyAbilityHasCondition = availableAbilities.Any(other => other.activateCondition != null);
            
            List<EnemyAbility> filteredAbilities = new List<EnemyAbility>();
                
            // Each queued unit needs at least one available ability for Max and First below.
            var maxAbilityPriority = availableAbilities.Max(a => unit.ProcessedPriority(a));
            // Threshold roll: abilities below rand are skipped. With priorities 2, 1 and 0.5 and
            // randomValue 0.4, rand is 0.8, so 0.5 is skipped and 2 is picked once reached.
            var rand = root.randomValue * maxAbilityPriority;
            EnemyAbility rolledAbility = null;
            foreach (EnemyAbility a1 in availableAbilities)
            {
                var priority = unit.ProcessedPriority(a1);
                // Blocking by other units' exclusiveIds applies only when none of this unit's
                // abilities has an activate condition.
                if (priority < rand || (!isAnyAbilityHasCondition && castingAbility.Any(other => other.exclusiveIds.Contains(a1.id))))continue;
                // An ability at the maximum priority that is also at least 1 wins outright and
                // ends the scan; others that pass the roll go into the random pool.
                if (priority >= 1 && priority >= maxAbilityPriority)
                {
                    rolledAbility = a1;
                    break;
                }
                filteredAbilities.Add(a1);
            }
            if (rolledAbility == null)
            {
                // If every ability was skipped, the first available one is used.
                rolledAbility = filteredAbilities.Count > 0
                    ? filteredAbilities.RandomElement(root.random)
                    : availableAbilities.First();
            }
            
            // Support units always start a cast here and skip the Attack and exclusive-attitude
            // rules below.
            if (unit.mi.role == Role.Support)
            {
                // The adjustment applies only when no Damage or Tank unit and no non-Casual
                // monster is in the fight.
                if (!enemiesInFight.Any(unit1 =>
                    unit1.mi.role == Role.Damage || unit1.mi.role == Role.Tank || unit1.mi.monsterType != MonsterType.Casual)
                )
                {
                    // Alone, or with a support ability already being cast, the unit takes its
                    // first non-support ability; otherwise it prefers a support ability among
                    // those that passed the roll, keeping the rolled one if none fits.
                    if (enemiesInFight.Count == 1 || castingAbility.Any(e => e.attitude == EnemyAbilityAttitude.Support))
                    {
                        rolledAbility = availableAbilities.FirstOrDefault(ability => ability.attitude != EnemyAbilityAttitude.Support) ?? rolledAbility;
                    }
                    else
                    {
                        rolledAbility = filteredAbilities.FirstOrDefault(ability => ability.attitude == EnemyAbilityAttitude.Support) ?? rolledAbility;
                    }
                }
                unit.StartAbilityCharge(rolledAbility);
                continue;
            }
            if (rolledAbility.attitude == EnemyAbilityAttitude.Attack)
            {
                unit.StartAbilityCharge(rolledAbility);
                // Runs after StartAbilityCharge so the reduction is keyed to the unit's newly set
                // castingAbility.
                offensivePriority.Affect(unit.castingAbility,-GameData.instance.battleDesign.OffensivePriorityReduction);
                continue;
            }
            // An ability declaring an exclusive attitude is swapped out while a cast of that
            // attitude is already in progress.
            if (rolledAbility.exclusiveAttitude != EnemyAbilityAttitude.None)
            {
                if (castingAbility.Any(val => val.attitude == rolledAbility.exclusiveAttitude))
                {
                    // Keeps the rolled ability when every available ability shares the excluded attitude.
                    rolledAbility = availableAbilities.FirstOrDefault(val => val.attitude != rolledAbility.exclusiveAttitude) ?? rolledAbility;
                }
            }
            unit.StartAbilityCharge(rolledAbility);
        }
        // Every queued unit has been given a cast, so the next pass starts from an empty queue.
        castQueue.Clear();
    }

    /// <summary>
    /// Does not re-run enemies; queue and subscriptions stay empty until Bind is called again.
    /// </summary>
    public void Clear()
    {
        castQueue.Clear();
        connections.DisconnectAll();
    }

    public void FinishTurn()
    {
    }
}
