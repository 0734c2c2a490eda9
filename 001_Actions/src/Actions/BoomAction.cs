/*
 * Starts charging the mob's ability without blocking the battle sequence, then holds the coroutine
 * until an action carrying the same ability id completes or the mob falls asleep.
 */
using System.Collections;
using System.Linq;

namespace Actions
{
    public class BoomAction : MobAbility
    {
        public BoomAction() : base()
        {
        }

        public override IEnumerator ApplyCoro(InstanceController ic)
        {
            // A missing or dead caster ends the action at once, so no charge is started.
            if (who == null || !who.isAlive) yield break;
            who.StartAbilityCharge(ability);
            yield return new WaitForFirst(Utils.Lift<IEmptyStream>(
                ic.actionDone.Where(val => val is MobAbility && (val as MobAbility).ability.id == ability.id)
                    .MergeWith(who.fellAsleep)), _ => { });
        }

        public override bool sequential
        {
            get { return false; }
        }

        public override bool Forbidden(InstanceController ic)
        {
            return false;
        }

        public override bool timeBlocking
        {
            get { return false; }
        }
    }
}
