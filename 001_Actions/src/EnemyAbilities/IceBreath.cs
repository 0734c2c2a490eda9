/*
 * Lands the inherited hit, then applies a DurationAffect of duration to the player's nonConsume
 * entry for DropType.Cake.
 */
using System;
using System.Collections;

namespace EnemyAbilities
{
    [Serializable]
    public class IceBreath : Damage
    {
        [AbilityAttrib(1)]
        public float duration = 10;

        public override IEnumerator Activate(Unit e, InstanceController ic)
        {
            yield return new ActionProcess(base.Activate(e, ic), ic);
            ic.player.nonConsume[DropType.Cake].Affect(new DurationAffect(duration, ic), true);
        }
    }
}
