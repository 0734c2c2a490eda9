/*
 * Holds three claw attacks and one spawning ability. Each claw waits 0.5, lands the inherited hit,
 * freezes and locks distinct random hand cards for duration, and may then swap the caster's slot
 * with another living enemy. IceClaw and IceClaw2 keep cardCount on the ability so later uses
 * freeze more cards, up to 3; IceClaw3 uses a fixed count. ColdEmbraceActive hands its settings to
 * an EmbraceAction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Actions;
using UnityEngine.Assertions;

namespace EnemyAbilities
{
    [Serializable]
    public class IceClaw : Damage
    {
        [AbilityAttrib(1)]
        public float duration = 10;
        /// <summary>
        /// Activate raises this after each use and never resets it, so the freeze count carries
        /// over from one cast to the next.
        /// </summary>
        public float cardCount = 1;

        [AbilityAttrib(2)]
        public float cardCountIncrease = 1;

        public override IEnumerator Activate(Unit e, InstanceController ic)
        {
            yield return new BattleWait(0.5);
            yield return new ActionProcess(base.Activate(e, ic), ic);
            // Ids frozen this cast go here so the same card is never picked twice; once the hand
            // runs out the remaining iterations do nothing, and (int) truncates a count like 2.5
            // to 2.
            var blocked = new List<string>();
            for (var a = 0; a < (int)cardCount; a++)
            {
                var hand = ic.abilityController.hand.Where(val => !blocked.Contains(val.id)).ToList();
                if (hand.Count == 0)
                {
                    continue;
                }
                var b = hand.RandomElement(ic.random, false);
                b.effects.Add(new FreezeEffect(duration));
                b.Lock(duration);
                blocked.Add(b.id);
            }

            // Growth happens after freezing: with cardCount 1 and increase 1, successive casts
            // freeze 1, 2, 3, 3… cards.
            cardCount = Math.Min(cardCount + cardCountIncrease, 3);
            yield return ic.view.GetWait(0.2f);
            // Only a caster outside slot 0 moves, trading places with the living enemy in slot 0
            // if there is one.
            if (ic.enemies.count>1 && e.position.value!=0)
            {
                var sortedTarget = ic.enemies.aliveEnemies.FirstOrDefault(unit => unit.position.value == 0);
                if (sortedTarget != null)
                {
                    yield return new SwapTwoAction {slot1 = e.position.value, slot2 = sortedTarget.position.value};
                }
            }
            
        }
    }

    
    
    [Serializable]
    public class ColdEmbraceActive : EnemyAbility
    {
        [AbilityAttrib(0)]
        public List<string> enemesToSpawn = new List<string>();
        [AbilityAttrib(1)]
        public float crystalDuration;
        [AbilityAttrib(2)]
        public List<int> swapCounts = new List<int>();
        [AbilityAttrib(3)]
        public List<float> swapDurations = new List<float>();

        public override IEnumerator Activate(Unit e, InstanceController ic)
        {
            yield return new ActionProcess(base.Activate(e, ic), ic);
            // swapCounts and swapDurations must hold at least three entries, since index 2 of each
            // is read.
            root.PushCommand(new EmbraceAction(carrier, enemesToSpawn, crystalDuration, swapCounts[2], swapDurations[2]));
        }
    }

    [Serializable]
    public class IceClaw2 : Damage
    {
        [AbilityAttrib(1)]
        public float duration = 10;

        public float cardCount;
        [AbilityAttrib(2)]
        public float cardCountIncrease = 1;

        public override IEnumerator Activate(Unit e, InstanceController ic)
        {
            yield return new BattleWait(0.5);
            yield return new ActionProcess(base.Activate(e, ic), ic);


            // Unlike IceClaw, growth comes before freezing: from the default 0 with increase 1,
            // casts freeze 1, 2, 3, 3… cards.
            cardCount = Math.Min(cardCount + cardCountIncrease, 3);
            var blocked = new List<string>();
            for (var a = 0; a < (int)cardCount; a++)
            {
                var hand = ic.abilityController.hand.Where(val => !blocked.Contains(val.id)).ToList();
                if (hand.Count == 0)
                {
                    continue;
                }
                var b = hand.RandomElement(ic.random, false);
                b.effects.Add(new FreezeEffect(duration));
                b.Lock(duration);
                blocked.Add(b.id);
            }

            yield return ic.view.GetWait(0.2f);
            // Here the caster moves only when it is in slot 0, the reverse of IceClaw.
            if (ic.enemies.count>1 && e.position.value==0)
            {
                // Swaps with the living enemy in the highest slot other than 0; the swap is skipped if
                // none is alive, even when count is above 1.
                var sortedTarget = ic.enemies.aliveEnemies.Where(unit => unit.position.value != 0)
                    .OrderByDescending(t=>
                    t.position.value).FirstOrDefault();
                if (sortedTarget != null)
                {
                    yield return new SwapTwoAction {slot1 = e.position.value, slot2 = sortedTarget.position.value};
                }
            }
                
            }
    }

    [Serializable]
    public class IceClaw3 : Damage
    {
        [AbilityAttrib(1)]
        public float duration = 10;
        /// <summary>
        /// Fixed: unlike IceClaw and IceClaw2, Activate never changes this count.
        /// </summary>
        [AbilityAttrib(2)]
        public int cardCount = 3;

        public override IEnumerator Activate(Unit e, InstanceController ic)
        {
            yield return new BattleWait(0.5);
            yield return new ActionProcess(base.Activate(e, ic), ic);
            var blocked = new List<string>();
            for (var a = 0; a < (int)cardCount; a++)
            {
                var hand = ic.abilityController.hand.Where(val => !blocked.Contains(val.id)).ToList();
                if (hand.Count == 0)
                {
                    continue;
                }
                var b = hand.RandomElement(ic.random, false);
                b.effects.Add(new FreezeEffect(duration));
                b.Lock(duration);
                blocked.Add(b.id);
            }
            yield return ic.view.GetWait(0.2f);
            // Same swap rule as IceClaw2: a caster in slot 0 trades places with the living enemy
            // in the highest other slot.
            if (ic.enemies.count > 1 && e.position.value == 0)
            {
                var sortedTarget = ic.enemies.aliveEnemies.Where(unit => unit.position.value != 0)
                    .OrderByDescending(t =>
                        t.position.value).FirstOrDefault();
                if (sortedTarget != null)
                {
                    yield return new SwapTwoAction {slot1 = e.position.value, slot2 = sortedTarget.position.value};
                }
            }
        }
    }
}
