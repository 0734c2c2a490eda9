using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A monster model in a slot: every view call becomes a trigger on its animator. The custom
/// nodes are where skin parts are attached.
/// </summary>
public class EnemyNode : SlotContentView
{
	public Animator animator;
	public string attackTrigger = "attack";
	public List<Transform> customNodes = new List<Transform>();

	public override void Attack()
	{
		SendTrigger(attackTrigger);
	}

	public override void Spawn(MonsterInformation info)
	{
		SendTrigger("appear");
	}

	public override void Hit(BearStrikeAnimationType direction)
	{
		SendTrigger(direction == BearStrikeAnimationType.Right ? "hit_right" : "hit");
	}

	public override void DeathAnimation()
	{
		SendTrigger("death");
	}

	public override void SendTrigger(string trigger)
	{
		animator.SetTrigger(trigger);
	}

	public override void ResetTrigger(string trigger)
	{
		animator.ResetTrigger(trigger);
	}

	public override void SetAnimationSpeed(float speed)
	{
		animator.speed = speed;
	}

	public override Animator GetAnimator()
	{
		return animator;
	}

	/// <summary>
	/// Gives every renderer of the model (skin parts included) one shared material of its own, so
	/// the model can be tinted as a whole, and draws the parts in hierarchy order. Elite models
	/// get the elite glow on that material.
	/// </summary>
	public void SortAndAssignMaterials(bool elite)
	{
		var renderers = GetComponentsInChildren<Renderer>(true);
		if (renderers.Length == 0)
			return;
		material = renderers[0].material;
		for (var i = 0; i < renderers.Length; i++)
		{
			renderers[i].material = material;
			renderers[i].sortingOrder = i;
		}
		material.SetFloat("elite", elite ? 1f : 0f);
	}
}
