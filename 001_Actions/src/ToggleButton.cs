/*
 * Button whose own Image swaps between the pressed and normal sprite as isSelected changes. The
 * binding is collected and disconnected in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleButton : MonoBehaviour {
	
	public Button button;
	public Image icon;
	public Sprite normalSprite;
	public Sprite pressedSprite;
	public BoolCell isSelected = new BoolCell();

	public ConnectionCollector collector = new ConnectionCollector();

	public virtual void Awake () {
		// Sets the sprite on the GameObject's own Image, not on the icon field; subclasses that
		// override Awake must call this to keep the binding.
		collector.add = isSelected.Bind(val => gameObject.GetComponent<Image>().sprite = val ? pressedSprite : normalSprite);
	}

	public void OnDestroy () {
		collector.DisconnectAll();
	}
}
