/*
 * Shows or hides the failure screen. Showing it sets the "you failed" image to zero height and
 * tweens it back to full height over 0.3 seconds.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.UI;

public class Death : MonoBehaviour
{
	public Image youFailed;
	public Image line;
	public Image back;

	ConnectionCollector collect = new ConnectionCollector();

	public void Show(bool state)
	{
		// Releases whatever the previous call registered before the new state is applied.
		collect.DisconnectAll();

		gameObject.SetActive(state);

		if(state)
		{
			Vector3 v = youFailed.rectTransform.localScale;
			v.y = 0;
			youFailed.rectTransform.localScale = v;

			youFailed.rectTransform.DOScaleY(1, .3f)
				.AddTo(collect);
		}
	}
}
