/*
 * Heals the player by healCoeff of max HP whenever waveComplete reports a multiple of
 * packInterval. With 0.1 and 200 max HP, each heal is 20. deathAfterPack is overridden to false.
 */
using UnityEngine;
using System;

using Stats;
using MsgPack.Serialization;
[Serializable]
public class HealAfterPack : InstanceEffect
	{
	[AbilityAttrib (0)]
	public float healCoeff = 0.1f;
	[AbilityAttrib (1)]
	public int packInterval = 1;

	public override void Spread ()
		{
		base.Spread ();
		collect = root.waveComplete.Bind((val) =>
		{
			if (val % packInterval == 0)
				{
				root.HealPlayer (root.player.maxHp.value * healCoeff);
				}
		});
		}

	public override bool deathAfterPack
		{
		get
			{
			return false;
			}
		}
	}
