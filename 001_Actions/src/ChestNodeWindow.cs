/*
 * Only holds references to description, open and unlock UI elements; it has no behavior.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChestNodeWindow : MonoBehaviour
{
	public Text descriptionText;
	public Image descriptionIcon;
	public Button openButton;
	public Button unlockButton;
	public Text unlockText;
	public Image unlockIcon;
}
