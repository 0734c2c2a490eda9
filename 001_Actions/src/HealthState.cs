/*
 * Plain data holder for a unit's health figures, alive flag and enemy type.
 */
using UnityEngine;

public class HealthState
{
	public float relative;
	public float max;
	public int absolute;
	public bool alive;
	public EnemyType type;

	public HealthState ()
	{
	}
}
