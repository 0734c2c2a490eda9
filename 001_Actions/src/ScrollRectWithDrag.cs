/*
 * Drag state runs from WaitForDrag (an element registered) to DragTypeDetermination at drag start,
 * or DragScroll when no element is registered, and then to DragObject or DragScroll once the
 * summed drag passes tresshold. OnEndDrag hands the preview icon to the element or ends the
 * scroll, then forgets both.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A scroll rect whose elements can be dragged out: an element registers itself on pointer down,
/// and a drag that goes across the scroll direction past the threshold drags the element's
/// preview icon instead of scrolling.
/// </summary>
public class ScrollRectWithDrag : ScrollRect
{
	public PreviewIconProvider previewIconProvider;
	public float tresshold = 30f;

	public DragListenerState state { get; private set; }

	IEndDragHandlerEx dragElement;
	GameObject previewIcon;
	Vector2 aggregatedDelta;

	public void RegisterDragElement(IEndDragHandlerEx element)
	{
		dragElement = element;
		state = DragListenerState.WaitForDrag;
	}

	public override void OnBeginDrag(PointerEventData eventData)
	{
		state = dragElement != null ? DragListenerState.DragTypeDetermination : DragListenerState.DragScroll;
		aggregatedDelta = Vector2.zero;
		base.OnBeginDrag(eventData);
	}

	public override void OnDrag(PointerEventData eventData)
	{
		if (state == DragListenerState.DragObject)
		{
			if (previewIcon != null)
				previewIcon.transform.position = eventData.position;
			return;
		}

		base.OnDrag(eventData);
		if (state != DragListenerState.DragTypeDetermination)
			return;

		// Deltas add up from the drag start. For example, on a horizontal rect with tresshold 30,
		// a sum of (10, 35) has across 35, over 30 and over 10, so the element is dragged out.
		aggregatedDelta += eventData.delta;
		var along = horizontal ? aggregatedDelta.x : aggregatedDelta.y;
		var across = horizontal ? aggregatedDelta.y : aggregatedDelta.x;
		if (Mathf.Abs(across) > tresshold && Mathf.Abs(across) > Mathf.Abs(along))
		{
			state = DragListenerState.DragObject;
			velocity = Vector2.zero;
			var creator = dragElement as IPreviewIconCreator;
			previewIcon = creator != null ? creator.CreatePreview(previewIconProvider) : null;
		}
		else if (Mathf.Abs(along) > tresshold)
		{
			state = DragListenerState.DragScroll;
		}
	}

	public override void OnEndDrag(PointerEventData eventData)
	{
		if (state == DragListenerState.DragObject)
			dragElement.OnEndDrag(eventData, previewIcon);
		else
			base.OnEndDrag(eventData);

		// With the element cleared, the next drag scrolls unless an element registers again on
		// pointer down.
		state = DragListenerState.WaitForDrag;
		dragElement = null;
		previewIcon = null;
	}
}
