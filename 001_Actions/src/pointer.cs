/*
 * Raises the crit chance of every card-sourced hit by ChanseCrit, so with the default of 0.1 a
 * base of 0.05 becomes 0.15.
 */
using System;
using Actions;
using MsgPack.Serialization;

[Serializable]
public class Pointer : Passive
    {
	[AbilityAttrib (0)]
	[IsPercentValue]
    public float ChanseCrit = 0.1f;
    

    public override void Spread ()
        {
        base.Spread ();
        collect = root.globHitProcessor.Affect (this, (result) =>
        {
        if (result.info.sourceDamage == sourceHitDamage.Card)
			{
				result.info.critChance += ChanseCrit;
			}
		return result;
		});
        }
    }
