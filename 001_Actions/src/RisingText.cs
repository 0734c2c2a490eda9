/*
 * Pooled floating text whose content is set through Adjust. Each time it is enabled, it schedules
 * Recycle after animationLenght seconds, while Update accumulates lifeTime.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class RisingText : InstantiatableInPool {
	public Text textView;
	public Animator anim;
	public RectTransform rect;
	public RectTransform innerRect;

	public float lifeTime = 0;
	public float animationLenght = 2f;

	public void Adjust(string text) {
		textView.text = text;
	}

	public void Update() {
		lifeTime += Time.deltaTime;
	}

	void OnEnable() {
		Invoke("Recycle",animationLenght);
	}

	IEnumerator Launch() {

		lifeTime = 0;
		yield return new WaitForSeconds(animationLenght);
		Recycle ();
	}
}
