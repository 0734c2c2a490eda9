/*
 * Lands the inherited hit, then marks one random hand card and listens for its activation. Each
 * time an ActivateAbility action carries that card's numericId as abilHash, the caster deals an
 * extra DamagePlayer of GetDamage() × activateCardDamage, e.g. 20 × .5 = 10.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace EnemyAbilities
{
    [Serializable]
    public class Shock : Damage
    {
		[AbilityAttrib(1), EnemyDamageCoeff]
        public float activateCardDamage = .5f;
        public override IEnumerator Activate(Unit e, InstanceController ic)
        {
            yield return new ActionProcess(base.Activate(e, ic), ic);

            var random = (ic.abilityController.hand.RandomElement(root.random)).numericId;
            // The listener outlives this coroutine and is held in collect.
            collect = ic.actionDone.Where(val => val is Actions.ActivateAbility)
                .Listen(val =>
                {
                    var ja = val as Actions.ActivateAbility;
                    if (ja.abilHash == random)
                    {
                        damageEvent =
                            new Actions.DamagePlayer
                            {
                                damage = GetDamage() * activateCardDamage,
                                missChance = missChance + e.missChance.value,
                                source = e
                            };
                        ic.ExecuteAction(damageEvent);
                    }
                });
        }
    }
}
