/*
 * Publishes the scroll content's anchored position every LateUpdate, after the base scroll rect
 * has updated it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollRectReactive : ScrollRect {
	
	public Stream<Vector2> DragStream = new Stream<Vector2>();

	public new void Awake() {
		base.Awake();
	}

	private void LateUpdate() {
		base.LateUpdate();
		DragStream.Send(content.anchoredPosition);
	}
}
