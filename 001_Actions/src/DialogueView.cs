/*
 * Holds inspector references for a dialogue view and has no behavior of its own.
 */
using UnityEngine;

public class DialogueView : MonoBehaviour
{
	public Animation anim;
	public Transform transformNode;
	public DialogueViewParent viewParentType;
}
