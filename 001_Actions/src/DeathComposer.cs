/*
 * Serializable factory whose overridable Create builds an EnemyDeath battle action for a unit.
 */
using System;
using UnityEngine;

[Serializable]
public class DeathComposer
{
	public DeathComposer()
	{
	}

	public virtual BattleAction Create(Unit e)
	{
		return new Actions.EnemyDeath(e);
	}
}
