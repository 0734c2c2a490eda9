using UnityEngine;

/// <summary>
/// Bobs an upgrade arrow up and down while play is set; otherwise the arrow rests in place.
/// </summary>
public class ArrowAnimator : MonoBehaviour
{
	public bool play;
	public float amplitude = 8f;
	public float speed = 6f;

	Vector3 restPosition;
	bool rested = true;

	void Update()
	{
		if (rested)
			restPosition = transform.localPosition;
		rested = !play;
		transform.localPosition = play
			? restPosition + Vector3.up * (amplitude * Mathf.Sin(Time.time * speed))
			: restPosition;
	}
}
