using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Turns pointer clicks on its object into a stream, for objects that have no Button.
/// </summary>
public class ClickCatcher : MonoBehaviour, IPointerClickHandler
{
	public EmptyStream click = new EmptyStream();

	public void OnPointerClick(PointerEventData eventData)
	{
		click.Send();
	}
}
