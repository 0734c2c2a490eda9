/*
 * Makes the casting unit hide by yielding a HideAction aimed at it.
 */
using System;
using System.Collections;

namespace EnemyAbilities
{
	[Serializable]
	public class Hide : EnemyAbility
	{
		public override IEnumerator Activate(Unit e, InstanceController ic)
		{
			yield return new Actions.HideAction
			{
				hideTarget = e
			};
			yield break;
		}
	}
}
