/*
 * Queues one enemy unit's ability as a battle action. It plays the enemy attack presentation first
 * and then runs the ability's own coroutine. Forbidden blocks the action when the unit is dead or
 * its health is critical, unless postMortem is set.
 */
using Stats;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace Actions
{
    public class MobAbility : BattleAction
    {
        public Unit who;
        public EnemyAbility ability;
        public bool postMortem;

        public override bool Forbidden (InstanceController ic)
        {
            return !postMortem && (!who.isAlive || who.isHpCritical);
        }

        public override bool hideHands {
            get {
                return false;
            }
        }

        public override bool sequential {
            get {
                return true;
            }
        }

        public override bool timeBlocking {
            get {
                return true;
            }
        }

        public override IEnumerator ApplyCoro (InstanceController ic)
        {
            yield return new CoroProcess (ic.view.ShowEnemyAttack (who, ability, false));

            // isAlive is read again after the presentation has yielded, so a unit that is no
            // longer alive only shows the animation and never applies the ability.
            if (who.isAlive) {
                yield return new CoroProcess (ability.ApplyCoro (ic, who));
            }
        }

        public override bool IsMobAbility ()
        {
            return true;
        }
    }
}
