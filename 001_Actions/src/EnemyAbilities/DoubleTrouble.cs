/*
 * Deals the inherited Damage hit twice, waiting for the first to finish completely before starting
 * the second.
 */
using System;
using System.Collections;

namespace EnemyAbilities
{
    [Serializable]
    public class DoubleTrouble : Damage
    {
        public override IEnumerator Activate(Unit e, InstanceController ic)
        {
            yield return new ActionProcess(base.Activate(e, ic), ic);
            yield return new ActionProcess(base.Activate(e, ic), ic);
        }
    }
}
