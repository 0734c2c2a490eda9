/*
 * Sub-quest that adds one per enemy death. The enemy must match the target list, must not be
 * summoned, and must match the monster type unless type is None.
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
internal class KillMonsters : SubQuest
{
    public List<string> target = new List<string>();
    public MonsterType type = MonsterType.None;

    public KillMonsters()
    {
  
    }

    public override void Spread()
    {
        base.Spread();
        root.instanceController.enemies.enemyDead.Listen(enemy =>
        {
            // An empty target list or an Any entry matches every enemy. Otherwise the enemy's id
            // or role name must appear in the list.
            if (
                (target.Count == 0)
                || 
                (target.Contains("Any"))
                ||
                (target.Contains(enemy.mi.id))
                || 
                (target.Contains(enemy.mi.role.ToString()))
            )
            {

                // Summoned enemies never count, even when they match a target.
                if (enemy.mi.summoned)
                {
                    return;
                }
                
                if (type != MonsterType.None)
                {
                    if(enemy.mi.monsterType != type)
                    {
                        return;
                    }
                }
               
                IncreaseProgress(1);
            }
            
        }).AddTo(this);
    }
}
