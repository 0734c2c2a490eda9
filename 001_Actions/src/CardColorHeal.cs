/*
 * Adds a hit transform on the carrier: for hits whose source damage truncates to zero and whose
 * color name equals color, damage is negated and scaled, so 10 with healCoeff 1.5 becomes -15.
 */
using System;
using UniRx;

[Serializable]
public class CardColorHeal : EnemyEffect
{
	[AbilityAttrib(0)]
	public string color;
	[AbilityAttrib(1)]
	public float healCoeff =1;
	public CardColorHeal()
	{
	}

	public override void Spread()
	{
		base.Spread();
		collect = carrier.hitProcessor.Affect(this, result =>
		{
			if ((int) result.info.sourceDamage == 0 && result.info.color.ToString() == color)
			{
				result.damage = -result.damage * healCoeff;
			}
			return result;
		});
	}
}
