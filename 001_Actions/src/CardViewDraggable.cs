/*
 * Card view in a scrolling list. On pointer down it registers itself with the scroll rect. When a
 * drag ends over a CardView, it raises dragToSlotEvent with that view. For the drag preview it
 * fills a shared "FriendCard" view.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Tacticsoft;

public class CardViewDraggable : CardView, IPointerDownHandler, IEndDragHandlerEx, IPreviewIconCreator {

    public ScrollRectWithDrag scrollRect;
    public GameObject price;
    public GameObject unknownBlock;
    public System.Action<CardView> FillActionForPreview;
    public Stream<CardView> dragToSlotEvent = new Stream<CardView>();

    /// <summary>
    /// A plain click runs the drag-end path with no event data, so no slot event fires and no
    /// preview is hidden.
    /// </summary>
    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        OnEndDrag(null, null);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {



    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (scrollRect != null)
            scrollRect.RegisterDragElement(this);
    }

    /// <summary>
    /// The event fires only when the drop raycast hits an object that has a CardView on itself or a
    /// parent.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData, GameObject previewIcon)
    {
        if (eventData != null)
        {
            if (eventData.pointerCurrentRaycast.gameObject != null)
            {
                var cardView = eventData.pointerCurrentRaycast.gameObject.GetComponentInParent<CardView>();
                if (cardView != null)
                    dragToSlotEvent.Send(cardView);
            }
        }

        if (previewIcon != null)
            previewIcon.SetActive(false);
    }

    /// <summary>
    /// The preview is filled through FillActionForPreview when that is set, then shown at unit
    /// scale at this card's position.
    /// </summary>
    public GameObject CreatePreview(PreviewIconProvider previewIconProvider)
    {
        var friendCardView = previewIconProvider.Get<CardView>("FriendCard");
        
        if (FillActionForPreview != null)
            FillActionForPreview(friendCardView);
        
        friendCardView.transform.localScale = Vector3.one;
        friendCardView.transform.position = this.transform.position;
        friendCardView.gameObject.SetActive(true);

        return friendCardView.gameObject;
    }

}
