/*
 * Shows the bubble by activating it and playing its Animation, or hides it by deactivating.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpeechBubble : MonoBehaviour {
	public Text caption;
	public Animation anim;

	public void Show(bool state) {
		if (state) {
			gameObject.SetActive(true);
			anim.Play();
		} else {
			gameObject.SetActive(false);
		}
	}
}
