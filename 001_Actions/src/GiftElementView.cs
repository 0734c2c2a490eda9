/*
 * Holds the count label and icon of one gift reward slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class GiftElementView : MonoBehaviour
{
	public Text count;
	public Image icon;
}
