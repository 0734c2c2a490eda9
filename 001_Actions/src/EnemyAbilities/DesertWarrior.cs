/*
 * Two chained damage abilities: Chainsaw1 finishes its inherited hit and then puts a
 * damage-over-time effect on the player; Chainsaw2 runs all of Chainsaw1 and then adds an
 * EnergyDamping effect to the caster.
 */
using System;
using System.Collections;
using UnityEngine;

namespace EnemyAbilities
{
    [Serializable]
    public class Chainsaw1 : Damage
    {
        [AbilityAttrib(1)] 
        public float bleedDamage=2;
        [AbilityAttrib(2)] 
        public float duration=2;
        [AbilityAttrib(3)] 
        public float interval = 2;

        public override IEnumerator Activate(Unit e, InstanceController ic)
        {
            yield return new ActionProcess(base.Activate(e, ic), ic);

            var bd = root.root.gameData.battleDesign;
            // dotDamage scales baseMobDamage by bleedDamage and the caster's damageLevelCoef, e.g.
            // 10 × 2 × 1.5 gives 30.
            var dotPlayerEffect = new DotPlayerEffect
            {
                dotDamage = bd.baseMobDamage * bleedDamage * e.mi.damageLevelCoef,
                duration = duration,
                interval=interval
            };
                
            ic.PushEffect(dotPlayerEffect);
        }
    }
    
    [Serializable]
    public class Chainsaw2 : Chainsaw1
    {
        [AbilityAttrib(4), IsPercentValue]
        public float mana = 2;
        
            public override IEnumerator Activate(Unit e, InstanceController ic)
            {
            // Waiting on the whole Chainsaw1 coroutine means both the hit and the bleed are in
            // place before EnergyDamping is pushed.
            yield return new ActionProcess(base.Activate(e, ic), ic);
            e.PushEffect(new EnergyDamping() {manaCostIncrease = mana});
        }
    }
}
