/*
 * Makes every enemy except the caster activate its ability at once; excluding the caster keeps it
 * from triggering itself.
 */
using System;
using System.Collections;

namespace EnemyAbilities
{
    [Serializable]
    public class Joke : EnemyAbility
    {
        public override IEnumerator Activate(Unit e, InstanceController ic)
        {
            root.enemies.EveryOneButNotThis(e).ForEach(val => val.ActivateAbility());
            yield break;
        }
    }
}
