/*
 * Coroutine that shows a pet portrait for one second, optionally after a 0.2s delay. It sets the
 * card sprite and fires an animator trigger named after the card color in lowercase.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FriendPortrait : MonoBehaviour
{
	public Animator animator;
	public Image icon;
	public bool isShowing;
	public RectTransform rect;

	public IEnumerator Activate(Passive data, bool isDelay = false)
	{
		// Set before the delay, so isShowing is already true while the delay runs.
		isShowing = true;

		if (isDelay)
		{
			yield return new WaitForSeconds(.2f);
		}
		
		gameObject.SetActive(true);

		icon.SetSprite(TagEnum.pet_card, data.icon);
		animator.SetTrigger(data.container.color.ToString().ToLower());
		yield return new WaitForSeconds(1f);
		gameObject.SetActive(false);

		isShowing = false;
	}
}
