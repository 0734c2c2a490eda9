/*
 * Gunshot, HeadPeck and FlappingWings each land the inherited hit first; then Gunshot adds damage
 * over time to the player, HeadPeck may shrink the hand size and FlappingWings removes each card
 * the player can afford.
 */
using System;
using System.Collections;
using System.Linq;

namespace EnemyAbilities
{
    [Serializable]
    public class Gunshot : Damage
    {
        [AbilityAttrib(1)]
        public float fireDamage=2;
        [AbilityAttrib(2)]
        public float duration=2;
        [AbilityAttrib(3)]
        public float interval = 2;

        public override IEnumerator Activate(Unit e, InstanceController ic)
        {
            yield return new ActionProcess(base.Activate(e, ic), ic);

            var bd = root.root.gameData.battleDesign;
            
            // dotDamage is baseMobDamage × fireDamage × the caster's damageLevelCoef, e.g. 10 × 2
            // × 1.5 = 30.
            var dotPlayerEffect = new DotPlayerEffect
            {
                dotDamage = bd.baseMobDamage * fireDamage * e.mi.damageLevelCoef, 
                duration = duration,
                interval=interval
            };
                
            ic.PushEffect(dotPlayerEffect);
        }
    }

    [Serializable]
    public class HeadPeck : Damage
    {
        [AbilityAttrib(1)]
        public int cardMax=3;
        
        public override IEnumerator Activate(Unit e, InstanceController ic)
        {
            yield return new ActionProcess(base.Activate(e, ic), ic);

            var diff = root.abilityController.hand.Count - cardMax;

            // Only a hand above cardMax lowers handSize: 5 cards with cardMax 3 sets it to 3,
            // while 3 cards change nothing; held cards are not removed here.
            if (diff>0)
            {
                root.abilityController.provider.handSize = cardMax;          
            }

        }
    }

    [Serializable]
    public class FlappingWings : Damage
    {
        [AbilityAttrib(1)]
        public float duration = 10;
        
        public override IEnumerator Activate(Unit e, InstanceController ic)
        {
            
            yield return new ActionProcess(base.Activate(e, ic), ic);
            
            // Ids are copied to a list first so that removing cards does not alter the sequence
            // being walked.
            var hand = root.abilityController.hand.Where(val => val.manaCost.value <= root.player.mana.value).Select(val => val.id).ToList();
        
            foreach (var abil in hand)
            {
                root.abilityController.RemoveFromHand(abil);
            }


        }
    }
}
