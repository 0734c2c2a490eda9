/*
 * Holds a text, an animator and a rect transform for one highlight element.
 */
using UnityEngine;
using UnityEngine.UI;

public class Highlighter : MonoBehaviour
{
	public Text hold;
	public Animator anim;
	public RectTransform rect;
}
