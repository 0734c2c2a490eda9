/*
 * While active, hides itself and shields every other living enemy in carrier.carrier by
 * shieldHpCoeff × baseMobHp, then takes the same amount back from that same list on ToSleep.
 */
using System.Collections.Generic;
using System.Linq;
using EnemyAbilities;
using UnityEngine.Assertions;
using System;

namespace EnemyAbilities
{
    [Serializable]
    public class StaticShields : StateAbility
    {
        [AbilityAttrib(0)]
        public float shieldHpCoeff;

        [NonSerialized]
        List<Unit> targets;
        float power;

        public StaticShields()
        {
            instantOnStart = true;
        }

        public override void SpreadState()
        {
            hidden = true;
            power = shieldHpCoeff * GameData.instance.battleDesign.baseMobHp;
            // The list is a snapshot, so enemies arriving later neither gain nor lose a shield;
            // SpreadState must run before ToSleep fills it.
            targets = carrier.carrier.aliveEnemies.Where(val => val != carrier).ToList();

            foreach (var target in targets)
            {
                target.Shield(power);
            }
        }

        public override void ToSleep()
        {
            foreach (var target in targets)
            {
                target.Shield(-power);
            }

            base.ToSleep();
        }
    }
}
