/*
 * Holds the icon and count text of one price entry in an unlock view's price list.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockPrice : MonoBehaviour
{
	public Image icon;

	public Text count;
}
