/*
 * Holds references to a slot's background image, icon, title and description.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardSlot: MonoBehaviour {
    public Image IconBack;
    public Image Icon;
    public Text Title;
    public Text Description;
}
