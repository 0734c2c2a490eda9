/*
 * Scales the duration of each enemy effect whose id equals effectId. With a modifier of 0.5, a 6
 * second effect lasts 3 seconds.
 */
using UnityEngine;
using System;
using Actions;
using MsgPack.Serialization;
[Serializable]
public class EffectTimeMod : IslandEffect
	{
	[AbilityAttrib (0)]
	public string effectId;
	[AbilityAttrib (1)]
	public float durationModifier = 0.5f;
	public override void Spread ()
		{
		base.Spread ();
		collect = root.appliedEnemyEffect.Where (val => val.id == effectId).Listen (effect =>
		{
			effect.duration *= durationModifier;
		});
		}
	}
