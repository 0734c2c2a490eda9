/*
 * Pairs an integer value with an onCollect callback; it holds no logic.
 */
using UnityEngine;
using System;

public class CollectibleDescriptor
{
	public int						value;
	public Action					onCollect;
}
