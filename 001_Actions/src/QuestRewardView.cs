/*
 * Holds the animator, icon and count text of one reward view.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestRewardView : MonoBehaviour
{
    public Animator animator;
	public Image icon;
	public Text count;
}
