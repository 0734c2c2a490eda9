/*
 * Holds the image, count label, animator and button for a consumable icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConsumableIcon : AbstractGameObject
{
	public Image    icon;
	public Text     count;
	public Animator anim;
	public Button   click;
}
