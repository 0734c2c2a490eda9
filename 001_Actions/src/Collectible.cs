/*
 * Base class for pickups that drift after they appear and, once collected, shrink into a collect
 * node and are destroyed. Update moves the object along direction and shrinks that vector every
 * frame. Collect starts a coroutine that turns off the sphere collider and pulls the object toward
 * the node for half a second. It then calls onCollect once and destroys the object.
 */
using UnityEngine;
using System.Collections;
using System;

public abstract class Collectible : MonoBehaviour
{
	public Transform _col_object;
	public float TapResizeRatio;
	public float WaitTime;
	public Animator animation;
	public Transform collectNode;
	public CollectibleDescriptor desc;
	public Action onCollect;

	public float CollectTime = 3;

	public Vector3 direction = new Vector3(1, 1, 1);
	
	public void Update()
	{
		transform.position += direction * Time.deltaTime * 30;
		// Dividing by 1 + dt*6.5 every frame makes the speed fall off geometrically, so the drift
		// slows toward zero but never reverses.
		direction /= 1 + Time.deltaTime * 6.5f;
	}

	public void Collect()
	{
		StartCoroutine(CollectCoroutine());
	}

	IEnumerator CollectCoroutine()
	{
		GetComponent<SphereCollider>().enabled = false;
		var start_time = Time.time;
		var ratio = 0f;
		// The target is read once, so the pickup does not follow the node if it moves during the
		// pull.
		var collectPos = collectNode.position;
		while (ratio < 1)
		{
			// Ratio reaches 1 after 0.5 seconds, which ends the loop; the scale reaches zero at
			// the same moment.
			ratio = (Time.time - start_time) / .5f;
			transform.position = Vector3.Lerp(transform.position, collectPos, ratio);
			transform.position += (collectPos - transform.position) / CollectTime * Time.deltaTime;
			transform.localScale = Vector3.one * (1 - ratio);
			yield return new WaitForFixedUpdate();
		}
		if (onCollect != null)
		{
			onCollect();
			onCollect = null;
		}
		Destroy(gameObject);
	}
}
