/*
 * Each UseCount spends one charge and puts the effect to sleep when none remain.
 */
using System;
using MsgPack.Serialization;
[Serializable]
public class CountableInstanceEffect : InstanceEffect
	{
	public IntCell countLeft = new IntCell ();
	protected void UseCount ()
		{
		if (countLeft.value > 0)
			{
			countLeft.value--;
			if (countLeft.value <= 0)
				{
				ToSleep ();
				}
			}
		}
	}
