/*
 * Turns vertical drags into a swipe. Drag deltas accumulate in dragDelta, whose binding moves
 * nodeToDrag and fires swipeStream past 40% of maxLimit.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class SwipeCatcher : LongTapCatcher, IDragHandler
{
	public EmptyStream swipeStream = new EmptyStream();
	public float minLimit;
	public float maxLimit = 200f;
	public GameObject nodeToDrag;
	public Cell<Vector2> dragDelta = new Cell<Vector2>();
	public float dragAmount;


	/// <summary>
	/// Replaces the inherited long-tap binding. Example: maxLimit 200 gives a threshold of 80, and
	/// a y of 250 is shown clamped at 200.
	/// </summary>
	public override void UpdateBind() {
		dragDelta.Bind(val => {
			nodeToDrag.GetComponent<RectTransform>().anchoredPosition = 
				new Vector3(0, Mathf.Clamp(val.y, minLimit, maxLimit), 0);
			if (val.y >= maxLimit*0.4f) {
				swipeStream.Send();
				counter = 0;
			}
		});

		StreamAPI.LateListen(released, val => { dragDelta.value = new Vector2(0,0); });
	}

	public void OnDrag(PointerEventData eventData) {
		if (eventData == null) {
			return;
		}
		// The counter is zero before any pointer down and after a swipe fires, so later drags in
		// the same press are ignored.
		if ( counter == 0 ) {
			return;
		}

		dragDelta.value += eventData.delta;
		dragAmount = dragDelta.value.y;
	}

	int counter = 0;
	public override void OnPointerDown(PointerEventData eventData)
	{
		base.OnPointerDown(eventData);
		counter++;
		dragAmount = 0f;
	}

	public override void OnPointerUp(PointerEventData eventData)
	{
		base.OnPointerUp(eventData);

		counter = Math.Max(counter-1, 0);
	}


}
