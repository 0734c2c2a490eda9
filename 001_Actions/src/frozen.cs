/*
 * On every melee hit, queues a Freeze on the front enemy built from ChanseFreeze and TimeUp; the
 * hit itself passes through unchanged.
 */
using System;
using MsgPack.Serialization;
using Actions;

[Serializable]
public class Frozen : Passive
    {
    [AbilityAttrib (0)]
	[IsPercentValue]
    public float ChanseFreeze = 0.15f;
    [AbilityAttrib (1)]
    public float TimeUp = 5;
    public override void Spread ()
        {
        base.Spread ();
        collect = root.meleeHitProcessor.Affect (this, (result) =>
        {
        root.PushCommand (new Actions.Freeze (root.enemies.front, 999999, ChanseFreeze, TimeUp));
        return result;
        });
        }
    }
