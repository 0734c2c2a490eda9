/*
 * Picks a random DamageAbility from the player's hand and applies cardDamageReduction to that card
 * through its damageDebuffSubstance.
 */
using System;
using System.Collections;
using System.Linq;

namespace EnemyAbilities
{
    [Serializable]
    public class Charm : EnemyAbility
    {
        [AbilityAttrib(0), EnemyDamageCoeff]
        public float cardDamageReduction = .5f;

        public override IEnumerator Activate(Unit e, InstanceController ic)
        {
            var a = ic.abilityController.hand.Where(val => val is DamageAbility).RandomElement(root.random) as
                DamageAbility;
            // The as cast and this check together skip the debuff when no damage card was picked.
            if (a != null)
            {
                a.damageDebuffSubstance.Affect(a, cardDamageReduction);
            }
            yield break;
        }
    }
}
