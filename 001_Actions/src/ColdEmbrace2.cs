/*
 * On spread it plays an intro sound and watches the carrier's relative HP against hpTriggers.
 * Crossing the first threshold pushes an embrace action with the first crystal and resets the
 * carrier's charge. Crossing the second pushes the second crystal action, gives IceClaw3, removes
 * IceClaw from both ability lists, clears the current cast and puts the effect to sleep. A
 * separate listener plays the leave animation when the player dies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class ColdEmbrace2 : EnemyEffect
{
    [AbilityAttrib(0)] public List<float> hpTriggers = new List<float>();
    [AbilityAttrib(1)] public List<string> enemesToSpawn = new List<string>();
    /// <summary>
    /// Indexes hpTriggers and only reaches 1 in this code, so hpTriggers needs at least two
    /// entries.
    /// </summary>
    public int triggerCounter;

    public ColdEmbrace2()
    {
    }

    public override void Spread()
    {
        base.Spread();
        Utils.PlayIceBossSound("IceBossIntro");
        collect = carrier.hpRelative.When(delegate (float hp)
            {
                // The 0.02 floor means a drop to near-zero HP does not fire the trigger.
                return hp <= (double)hpTriggers[triggerCounter] && hp > 0.02f;
            }).Listen(() =>
            {
                if (triggerCounter < 1)
                {
                    root.PushCommand(new EmbraceAction2(carrier, enemesToSpawn, "Crystal2"));
                    carrier.charge.value = 0.0f;
                    ++triggerCounter;

                    return;
                }
                root.PushCommand(new EmbraceAction2(carrier, enemesToSpawn, "Crystal3"));
                carrier.GiveAbility("IceClaw3");
                Utils.Remove(carrier.mi.activeAbilities, delegate (EnemyAbility a)
                {
                    return a.id == "IceClaw";
                });
                Utils.Remove(carrier.abilities, delegate (EnemyAbility a)
                {
                    return a.id == "IceClaw";
                });
                // Clears whatever ability the carrier was casting.
                carrier.castingAbility.value = null;
                ToSleep();
            });
        carrier.collect = root.player.dead.Where(delegate (bool val)
        {
            return val;
        }).Listen(() =>
        {
            root.PushCommand(new Actions.PlayAnimatorTrigger(root.view.FindEnemyNode(carrier).enemyView.GetAnimator(), "leave", 0.1f, 2.5f, null, null));
        });
    }
}
