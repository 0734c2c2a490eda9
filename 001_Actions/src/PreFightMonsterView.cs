/*
 * Monster icon that sends a signal on onPointerDown for every pointer press on it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PreFightMonsterView: MonoBehaviour, IPointerDownHandler {
    public Image icon;
    public EmptyStream onPointerDown = new EmptyStream();

    public void OnPointerDown(PointerEventData eventData){
        onPointerDown.Send();
    }
}
