/*
 * Pooled popup that recycles itself animationLength seconds after each enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResourcePopup : InstantiatableInPool
{
	public Text count;

	public float animationLength = 0.23f;

	void OnEnable()
	{
		Invoke("Recycle", animationLength);
	}
}
