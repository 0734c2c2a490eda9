/*
 * Gives a Button a press effect with DOTween. Pointer down shrinks it to 90% of its Start scale
 * over 0.03 s (only while enabled), and pointer up restores that scale over 0.1 s.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonAnimator : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

	Button button;
	Vector3 originalScale;

	void Start() {
		button = GetComponent<Button>();
		if(button != null) originalScale = button.transform.localScale;
	}

	public void OnPointerDown(PointerEventData eventData) {
		if (button == null || !button.enabled) return;
		button.transform.DOScale(originalScale * 0.9f, 0.03f);
	}

	public void OnPointerUp(PointerEventData eventData) {
		if(button == null) return;
		button.transform.DOScale(originalScale, 0.1f);
	}
}
