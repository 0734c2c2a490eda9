/*
 * A death effect that calls Recycle animationLenght seconds after each time it is enabled.
 */
using UnityEngine;
using DG.Tweening;

public class DeathFX : VisualEffectView
{
	public float animationLenght = 2;

	public new static string prefabName
	{
		get
		{
			return "DeathFX";
		}
	}

	void OnEnable()
	{
		this.Invoke("Recycle", animationLenght);
	}
}
