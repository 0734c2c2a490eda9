/*
 * While this island effect is active, it marks every CycleSwap being prepared as interrupted.
 */
using System;
using Actions;
using Stats;
using MsgPack.Serialization;
[Serializable]
public class DiscoBallNoSwap : IslandEffect
	{
	public override void Spread ()
		{
		base.Spread ();
		collect = root.ActionsOfTypePreparing<CycleSwap> ().
			Listen (val =>
			{
				val.interrupted = true;
			});
		}
	}
