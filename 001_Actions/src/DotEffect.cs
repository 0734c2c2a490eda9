using System;

/// <summary>
/// Damage over time: while awake it deals dps per second of dot time to its carrier, each tick a
/// hit that can crit. A positive duration ends it; -1 lasts until it is put to sleep.
/// </summary>
[Serializable]
public class DotEffect : EnemyEffect
{
	public float dps;
	public float critChance;
	public float critMultiplier = 1f;

	protected virtual DotEffectType dotType
	{
		get { return DotEffectType.Acid; }
	}

	public override void Spread()
	{
		base.Spread();
		collect = root.dotDt.Listen(Tick);
	}

	void Tick(float dt)
	{
		root.ApplyHit(new HitInfo
		{
			id = id,
			damage = dps * dt,
			critChance = critChance,
			critMult = critMultiplier,
			sourceDamage = sourceHitDamage.Card,
			dotType = dotType
		}, carrier);
	}
}
