using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// An element a ScrollRectWithDrag can drag out: told where the drag ended and given the preview
/// icon that followed the pointer (null when it has none).
/// </summary>
public interface IEndDragHandlerEx
{
	void OnEndDrag(PointerEventData eventData, GameObject previewIcon);
}
