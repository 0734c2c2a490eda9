/*
 * Two-state slider button: each tap flips isOn, and the binding plays the On or Off animator
 * trigger and shows only the matching label.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderButtonView : MonoBehaviour {
	public Image icon;
	public Button button;
	public Animator animator;
	public Text on;
	public Text off;

	public Cell<bool> isOn = new BoolCell ();

	public void Awake () {
		// XOR with true inverts the current value.
		button.ClickStream("TapButton").Listen(() => isOn.value ^= true);
		isOn.Bind(val => 
		          {
			animator.SetTrigger(val ? "On" : "Off");
			on.gameObject.SetActive(val);
			off.gameObject.SetActive(!val);
		});
	}
}
