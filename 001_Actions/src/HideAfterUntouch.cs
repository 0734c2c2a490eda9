/*
 * Deactivates its object once the tooltip show time has run out with no key or touch held; the
 * countdown restarts on each enable.
 */
using UnityEngine;

public class HideAfterUntouch : MonoBehaviour
{
	private float skipTime;

	private void OnEnable()
	{
		this.skipTime = GameData.bd.tooltipShowTime;
	}

	private void Update()
	{
		// While input is held the countdown pauses; it does not reset.
		if (Input.anyKey || Input.touchCount > 0)
		{
			return;
		}

		this.skipTime = this.skipTime - Time.deltaTime;
		if (this.skipTime <= 0f)
		{
			this.gameObject.gameObject.SetActive(false);
		}
	}
}
