/*
 * Plays a chest's appear, hit and death animations by setting Animator triggers; every argument
 * passed in is ignored.
 */
using UnityEngine;

public class ChestItemView : SlotContentView
{
	public Animator animator;

	public override void Spawn(MonsterInformation info)
	{
		animator.SetTrigger("appear");
	}

	public override void Hit(BearStrikeAnimationType direction)
	{
		animator.SetTrigger("Hit");
	}

	public override void DeathAnimation()
	{
		animator.SetTrigger("Die");
	}
}
