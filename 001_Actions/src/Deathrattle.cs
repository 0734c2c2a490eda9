using System;
using System.Collections;

/// <summary>
/// An effect that acts when its carrier dies: Activate gives the action to queue (or null), and
/// ActivateCoro is what runs inside the death itself.
/// </summary>
[Serializable]
public class Deathrattle : EnemyEffect
{
	public virtual BattleAction Activate()
	{
		return null;
	}

	public virtual IEnumerator ActivateCoro()
	{
		yield break;
	}
}
