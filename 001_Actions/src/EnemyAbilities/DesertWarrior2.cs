/*
 * HeadLights hits and then runs a WindStorm whose frozenTime is its duration; MachineGun hits and
 * then gives each card in the hand a CardShootEffect, one after another.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace EnemyAbilities
{
    [Serializable]
    public class HeadLights : Damage
    {
        [AbilityAttrib(1)]
        public float duration =8;
        public override IEnumerator Activate(Unit e, InstanceController ic)
        {
            yield return new ActionProcess(base.Activate(e, ic), ic);
            var wildStorm = new WindStorm(){frozenTime = duration};
            // The storm's coroutine is waited on, so HeadLights ends only after it.
            yield return new ActionProcess(wildStorm.Activate(e,ic), ic);

        }
    }
    
    [Serializable]
    public class MachineGun : Damage
    {
        public float manaCost = 1;

        public override IEnumerator Activate(Unit e, InstanceController ic)
        {
            yield return new ActionProcess(base.Activate(e, ic), ic);
            root.view.ApplyEffectToEnemyNode("rusty_minigun_attack", e.position.value,0, 2f);
            // AsEnumerable selects LINQ's Reverse, walking the hand last to first without
            // reordering it; each CardShootEffect gets baseCost plus manaCost, e.g. 2 + 1 = 3.
            foreach (var ability in root.abilityController.hand.AsEnumerable().Reverse())
            {
                ability.effects.Add(new CardShootEffect(ability.baseCost + manaCost));
                yield return new BattleWait(0.1f);
            }
        }
    }
}
