/*
 * A color-tagged instance effect whose exclusive and deathAfterPack flags are both false.
 */
using UnityEngine;
using System;
using MsgPack.Serialization;
[Serializable]
public class IslandEffect : InstanceEffect
	{
	public CollorType color;

	public override bool deathAfterPack
		{
		get
			{
			return false;
			}
		}

	public override bool exclusive
		{
		get
			{
			return false;
			}
		}
	}
