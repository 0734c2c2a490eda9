/*
 * Gives the player bonusMana mana each time a level is prepared, five by default.
 */
using System;
using MsgPack.Serialization;
using Actions;
using UniRx;
using Stats;

[Serializable]
public class Scout : Passive
    {
    [AbilityAttrib (0)]
    public int bonusMana = 5;
    public override void Spread ()
        {
        base.Spread ();
        collect = root.levelPrepared.Listen (()=>
        {
            root.ChangeMana(bonusMana);
            });
        }
    }
