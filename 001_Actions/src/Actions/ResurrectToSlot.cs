/*
 * Brings a monster back into a given enemy slot. The optional check runs first, then the spawn,
 * then the mirroring of the new view, a "special" trigger and a timed resurrection effect. The
 * action is never forbidden.
 */
using System;
using Stats;
using System.Collections.Generic;
using System.Collections;

namespace Actions
{
    public class ResurrectToSlot : BattleAction
    {
        public int slot;
        public MonsterInformation mi;
        public Action<Unit> processor;
        public Func<bool> check;
        public bool mirorred;

        public override bool Forbidden (InstanceController ic)
        {
            return false;
        }

        public override bool timeBlocking {
            get {
                return true;
            }
        }

        public override bool sequential {
            get {
                return true;
            }
        }

        public override IEnumerator ApplyCoro (InstanceController ic)
        {
            // A null check always lets the action go ahead. A check that returns false ends the
            // coroutine before anything is spawned or shown.
            if (check != null && !check ())
                yield break;

            // The disposable returned here is disposed right after SpawnMonster finishes, so the
            // change covers only the spawn step.
            var disp = ic.enemies.forbidCastStopConditions.AffectUnsafe (true);

            yield return new SpawnMonster (mi, slot, true, processor, 0f);
            disp.Dispose ();

            var view = ic.view.GetEnemyNode (slot);
            // A negative x scale flips the view horizontally. isMirrored is set to the same flag
            // so both stay in agreement.
            view.enemyView.transform.localScale = new UnityEngine.Vector3 (mirorred ? -1 : 1, 1, 1);
            view.enemyView.isMirrored = mirorred;
            view.enemyView.SendTrigger ("special");

            // The 1 second wait comes before the 4 second effect, and the 1.25 second wait after
            // it.
            yield return ic.view.GetWait (1f);
            ic.view.ApplyEffectToEnemy ("Resurrection", slot, 4f);

            yield return ic.view.GetWait (1.25f);
        }
    }
}
