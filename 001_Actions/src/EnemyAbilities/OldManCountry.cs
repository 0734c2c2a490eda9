/*
 * Hits the player, then, when the carrier has a free slot and no summoned enemy lives, rings a
 * bell effect and spawns up to count monsters from summonIds, each copying the caster's
 * multipliers and level and flagged summoned. OldManCountryBoss removes itself from its carrier's
 * abilities and then runs the same sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Actions;
using UnityEngine;
using System.Linq;

namespace EnemyAbilities
{
    [Serializable]
    public class OldManCountry : Damage
    {
        [AbilityAttrib(1)]
        public List<string> summonIds = new List<string>();

        [AbilityAttrib(2)]
        public int count = 1;

        public float hpMult = 1f;

        public virtual void UnitPostProcess(Unit result)
        {
        }

        public override IEnumerator Activate(Unit e, InstanceController ic)
        {
            yield return new BattleWait(0.2f);
            if (e.showPlayerHit)
            {
                ic.view.ShowPlayerHit(e.position.value);
            }

            ic.view.ShakeCamera();

            // The miss chance adds the ability's own missChance to the caster's, e.g. .1 + .05 =
            // .15.
            damageEvent = new DamagePlayer {damage = GetDamage(), missChance = missChance + e.missChance.value, source =e};
            yield return damageEvent;

            if (!e.carrier.HasFreeSlot() ||
                ic.enemies.aliveEnemies.Any(unit => unit.mi.summoned))
            {
                yield break;
            }

            yield return new BattleWait(0.3f);
            root.view.ApplyEffectToSlot("SummonBell", carrier.position.value, false, 2.5f);
            yield return new BattleWait(2);
            for (int i = 0; i < count; ++i)
            {
                // Ids already present among living enemies are dropped on each pass, so no id is
                // spawned while a unit with it lives; the loop also stops once slots run out.
                var candidates = summonIds.Where(s => ic.enemies.aliveEnemies.All(a => a.mi.id != s)).ToList();
                if (candidates.Count == 0 || !e.carrier.HasFreeSlot())
                {
                    break;
                }
                var monster =
                    Monsters.GetMonster(candidates
                        .RandomElement(ic.random)).Clone();
                monster.damageMult = e.mi.damageMult;
                monster.hpMult = e.mi.hpMult;

                monster.hpMult = e.mi.hpMult;
                monster.difficulty = carrier.mi.difficulty;
                monster.level = e.mi.level;
                monster.summoned = true;
                // hp is scaled by hpMult and, when the ability is not charged, also by multiplier:
                // 50 hp with hpMult 1 and multiplier 2 becomes 100.
                Action<Unit> act = unit =>
                {
                    unit.hp.value *= hpMult;
                    if (unit != null && !charged)
                    {
                     unit.hp.value *= multiplier;
                    }
                };
                yield return new ActionProcess(new SpawnMonster(monster, ic.enemies.FreeSlot(), true, act, 0.5f).ApplyCoro(ic), ic);
            }
            


            yield return new BattleWait(0.3f);
        }
    }

    [Serializable]
    public class OldManCountryBoss : OldManCountry
    {
        public OldManCountryBoss()
        {
        }

        /// <summary>
        /// Activate is not an iterator here, so the removal runs as soon as it is called, before
        /// the returned coroutine starts.
        /// </summary>
        public override IEnumerator Activate(Unit e, InstanceController ic)
        {
            carrier.abilities.Remove(this);
            return base.Activate(e, ic);
        }
    }
}
