/*
 * Base for effects that wait on a condition stream and then run Activate on the monster executer.
 * By default the condition fires once, on the first MobAbility action performed by the carrier,
 * and Activate shows the effect's name as rising text.
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;

[Serializable]
public class ConditionalEffect : EnemyEffect
{
    public ConditionalEffect()
    {
    }

    public override void Spread()
    {
        base.Spread();
        collect = SetupCondition().Listen(() =>
            {
                root.monsterExecuter.Execute(Activate());
            }
        );
    }

    public virtual IEnumerator Activate()
    {
        root.view.ShowRisingText(name, carrier.position.value, Color.white, 1f,
            root.root.gameData.battleDesign.risingTextDuration);
        yield break;
    }

    public virtual IEmptyStream SetupCondition()
    {
        return StreamAPI.Once(root.actionDone.Where(a => a is Actions.MobAbility && ((Actions.MobAbility) a).who == carrier));
    }
}
