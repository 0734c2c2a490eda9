/*
 * After the base activation and a half-second wait, pushes an oil pool effect lasting oilDuration
 * onto the battle. With more than one alive enemy, it also swaps slot 0 with a random side enemy's
 * slot.
 */
using JetBrains.Annotations;
using System;
using System.Collections;

[Serializable]
public class OilPoolPassive : ConditionalEffect {
	[AbilityAttrib(0)]
	public float oilDuration = 10f;

	public OilPoolPassive() { }

	public override IEnumerator Activate() {
		yield return new ActionProcess(base.Activate(), root, false);
		yield return root.view.GetWait(0.5f);

		OilPoolEffect oilPoolEffect = new OilPoolEffect();
		oilPoolEffect.duration = oilDuration;
		root.PushEffect(oilPoolEffect);

		if (root.enemies.aliveEnemies.Count > 1)
		{
			root.PushCommand(new Actions.SwapTwoAction { slot1 = 0, slot2 = root.enemies.randomSideEnemy.position.value});
		}

		yield break;
	}
}
