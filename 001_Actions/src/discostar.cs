/*
 * At the start of each pack combat, runs a coroutine through the battle executer that waits 0.7
 * and then shuffles the enemies.
 */
using System;
using MsgPack.Serialization;
using System.Collections;

[Serializable]
public class DiscoStar : Passive
    {
    public override void Spread ()
        {
        base.Spread ();
        collect = root.packCombatStarted.Listen (()=>
            {
                root.executer.Execute (Shuffle ());
            });
        }
    public IEnumerator Shuffle ()
        {
        yield return new BattleWait (0.7); 
        root.enemies.Shuffle ();
        }
    }
