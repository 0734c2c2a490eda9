/*
 * Scrolls a RawImage's texture sideways by moving its UV rect x by speed per second.
 */
using UnityEngine;
using UnityEngine.UI;

public class RawMover : MonoBehaviour {
	public float speed;
	private RawImage rawImage;

	public void Awake()
	{
		rawImage = GetComponent<RawImage>();
	}

	public void Update()
	{
		var rect = rawImage.uvRect;
		rect.x += Time.deltaTime*speed;
		rawImage.uvRect = rect;
	}
}
