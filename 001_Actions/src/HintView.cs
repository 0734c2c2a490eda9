/*
 * On every enable, picks a random hint whose ID differs from the previous one, localizes it, waits
 * half a second, then plays the animation. Disabling stops the coroutine, sets alpha back to 0 and
 * stops the animation.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class HintView : MonoBehaviour
{
	public Text headerText;
	public Text descText;
	public float hitDuration;
	public Animation anim;
	public CanvasGroup canvas;
	private bool _isShowHit;
	string lastHintId = string.Empty;

	void Awake()
	{
		Localization.Localize(headerText, "advice", LocalizationDataType.ui);
	}

	void OnEnable()
	{
		canvas.alpha = 0;
		_isShowHit = true;
		this.StartCoroutine(ShowHint());
	}

	IEnumerator ShowHint()
	{
		{
			// Leaving out lastHintId keeps the same hint from showing twice in a row.
			var hint = Utils.RandomElement(LocalizationManager.instance.hint.Where(val => this.lastHintId != val.ID), GameController.random);

			// With no hint, the coroutine ends and the animation is never played.
			if (hint == null)
				yield break;
			
			this.lastHintId = hint.ID;
			Localization.Localize(descText, hint.ID, LocalizationDataType.hint);
			yield return new WaitForSeconds(.5f);
			
		}

		this.anim.Play();
		yield return new WaitForSeconds(this.hitDuration);
	}

	void OnDisable()
	{
		StopAllCoroutines();
		_isShowHit = false;
		canvas.alpha = 0;
		anim.Stop();
	}
}
