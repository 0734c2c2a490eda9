/*
 * A Summon that, after base spreading, takes its id from the carrier's mi.id.
 */
using System;

namespace EnemyAbilities
{
    [Serializable]
    public class Clone : Summon
    {
        public Clone()
        {
        }

        public override void Spread()
        {
            base.Spread();
            id = carrier.mi.id;
        }
    }
}
