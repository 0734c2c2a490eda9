/*
 * Sub-quest whose progress is total damage dealt. Each confirmed hit must pass filters on damage
 * source, target monster and damage-over-time type, and then adds its damage amount.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using MsgPack.Serialization;
using UniRx;
using UnityEngine;

using Newtonsoft.Json;

[Serializable]
public class DamageMonsters : SubQuest
{
    public List<string> target = new List<string>();
    public DamageType damageType;
    public DotEffectType effectType;

    public DamageMonsters()
    {
        
    }

    public override void Spread()
    {
        base.Spread();
        root.instanceController.hitConfirmed.Listen(hit =>
        {

            // Damage types without a case here skip the source check, so hits from any source
            // count.
            switch (damageType)
            {
                case DamageType.Ability:
                    {
                        if (hit.info.sourceDamage != sourceHitDamage.Card)
                        {
                            return;
                        }

                        break;
                    }

                case DamageType.Weapon:
                    {
                        if (hit.info.sourceDamage != sourceHitDamage.weapon)
                        {
                            return;
                        }

                        break;
                    }
                case DamageType.Friends:
                    {
                        if (hit.info.sourceDamage != sourceHitDamage.Pets)
                        {
                            return;
                        }

                        break;
                    }

            }

            Unit damageU = hit.unit;

            // An empty list or an Any entry accepts every monster. Otherwise the monster's id or
            // role name must be in the list.
            if (
                target.Count != 0 && target.Contains("Any") == false && target.Contains(damageU.mi.id) == false &&
                target.Contains(damageU.mi.role.ToString()) == false)
            {
                return;
            }

            // None turns the dot filter off. Any other value must equal the hit's dotType.
            if (effectType != DotEffectType.None)
            {
                if (effectType != hit.info.dotType)
                {
                    return;
                }
            }
            
            // Progress grows by damage rather than by hit count, so a 40-damage hit adds 40.
            IncreaseProgress(hit.damage);
        }).AddTo(this);
    }
}
