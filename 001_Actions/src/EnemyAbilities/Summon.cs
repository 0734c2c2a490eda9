/*
 * Spawns one monster per summonIds entry after a bell effect, each copying the caster's
 * multipliers, level and carrier difficulty and flagged summoned. A walking slot index picks where
 * replacing spawns go and which slot is checked for healing; with healInsteadReplace a live
 * occupant is healed to full instead. Casting is forbidden without a free slot or while any living
 * enemy HasEffect<Summon>.
 */
using System;
using System.Collections.Generic;
using Actions;
using UnityEngine;
using System.Linq;
using System.Collections;

namespace EnemyAbilities
{
    [Serializable]
    public class Summon : EnemyAbility
    {
        [AbilityAttrib(0)]
        public List<string> summonIds = new List<string>();

        [AbilityAttrib(1)]
        public int replace;

        public float hpMult = 1f;

        [AbilityAttrib(2)]
        public bool dieWithParent;

        [AbilityAttrib(3)]
        public bool healInsteadReplace;

        public virtual void UnitPostProcess(Unit result)
        {
        }

        public override bool Forbidden(Unit enemy, InstanceController ic)
        {
            return !enemy.carrier.HasFreeSlot() || ic.enemies.aliveEnemies.Any(e => e.HasEffect<Summon>());
        }


        public override IEnumerator Activate(Unit e, InstanceController ic)
        {
            yield return new BattleWait(0.5);
            root.view.ApplyEffectToSlot("SummonBell", carrier.position.value, false, 2.5f);
            yield return new BattleWait(2);
            // The index skips the caster's slot once and wraps past 2 to -1: a caster in slot 1
            // gives slots 0, 2, then -1 for three ids.
            var position = 0;
            foreach (var summon in summonIds)
            {
                if (position == e.position.value)
                {
                    position++;
                }

                if (position > 2)
                {
                    position = -1;
                }

                var enemy = ic.enemies.Slot(position).value;
                if (healInsteadReplace && enemy != null && enemy.isAlive)
                {
                    Heal(enemy);
                    position++;
                    continue;
                }

                // An empty id draws a random monster from the monster pack's RandomForSummon
                // instead.
                var monster = (string.IsNullOrEmpty(summon) ? ic.enemies.monsterPack.value.RandomForSummon() : Monsters.GetMonster(summon)).Clone();

                monster.damageMult = e.mi.damageMult;
                monster.hpMult = e.mi.hpMult;
                monster.difficulty = carrier.mi.difficulty;
                monster.level = e.mi.level;
                monster.summoned = true;
                // The callback scales hp by hpMult and, unless charged, by multiplier; with
                // dieWithParent it also queues EnemyDeath for the summon when the caster's
                // fellAsleep fires.
                Action<Unit> act = unit =>
                {
                    unit.hp.value *= hpMult;
                    if (!charged)
                    {
                        unit.hp.value *= multiplier;
                    }

                    if (dieWithParent)
                    {
                        unit.collect = e.fellAsleep.Listen(() => root.PushCommand(new EnemyDeath(unit)));
                    }
                };
                // With replace 1 the walking slot is used; otherwise -1 is passed.
                yield return new ActionProcess(new SpawnMonster(monster, replace == 1 ? position : -1, true, act, 0.5f).ApplyCoro(ic), ic);

                position++;
                yield return new BattleWait(0.3f);
            }
        }

        void Heal(Unit enemy)
        {
            // Heals only the missing amount: maxHp 100 and hp 60 add 40, while a unit at full hp
            // gets no heal and no effect.
            var healed = enemy.maxHp.value - enemy.hp.value;
            if (healed > 0)
            {
                root.view.ApplyEffectToEnemy("get_heal", enemy.position.value);
                enemy.ChangeHp(healed);
                var unitView = root.view.FindEnemyNode(enemy);
                if (unitView != null)
                {
                    unitView.ShowHeal(healed);
                }
            }
        }
    }
}
