using System;

/// <summary>
/// Death mark: the next `times` hits on the carrier deal bonusDamage times their damage, and a
/// marked monster is not healed by its allies.
/// </summary>
[Serializable]
public class Mark : EnemyEffect
{
	public float bonusDamage = 1f;
	public int times = 1;

	public override void Spread()
	{
		base.Spread();
		collect = carrier.hitProcessor.Affect(this, hit =>
		{
			if (times > 0 && hit.damage > 0)
				hit.damage *= bonusDamage;
			return hit;
		});
		collect = carrier.hitReceived.Listen(hit =>
		{
			if (hit.damage > 0 && --times <= 0)
				ToSleep();
		});
	}
}
