using System;

/// <summary>
/// Burning: a damage-over-time effect that fire immunities block.
/// </summary>
[Serializable]
public class Fire : DotEffect
{
	protected override DotEffectType dotType
	{
		get { return DotEffectType.Fire; }
	}
}
