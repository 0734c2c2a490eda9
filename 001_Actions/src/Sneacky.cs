/*
 * Fire effect whose duplicate limit is two and whose merge does nothing.
 */
using System;
using Newtonsoft.Json;
using UniRx;
using MsgPack.Serialization;

[Serializable]
public class Sneacky : Fire
{

	public override int maxDublicates { get { return 2; } }

	public override void MergeWith(EnemyEffect otherOfSameType)
	{
	}
}
