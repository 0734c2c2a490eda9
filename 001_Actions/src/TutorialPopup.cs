/*
 * Tutorial speech bubble that shows a caption with an animation in one of four modes: until any
 * touch, for a fixed time, instantly, or in an advanced mode. The advanced mode can also mirror
 * the bubble, move it to a preset height and set an advisor icon. cachedText remembers the last
 * shown text so repeats are skipped, and Clear resets it along with the shift flag. Awake records
 * the starting positions that Flip and ShiftPopup work from, so it must run before them.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public enum BubblePosition
{
	none,
	top,
	middle,
	bottom
}

public class TutorialPopup : InstanceBehaviour
{
	public Text caption;
	public Animation anim;
	public Image bg;
	public Image icon;
	public BubbleType bubbleType;
	public BubblePosition verticalPosition;
	public Vector3 flipPosition;
	public Vector3 flipTextPosition;
	private Vector3 normalPosition;	
	private Vector3 normalTextPosition;


	public bool NewPos;

	public float topPosition = 350f;
	public float middlePosition = 60f;
	public float bottomPosition = -400f;

	/// <summary>
	/// Non-empty starting value, so the first real text counts as new; Clear restores it.
	/// </summary>
	private string cachedText = "trash";
	private Vector3 flipScale = new Vector3(-1f, 1f, 1f);
	private RectTransform rectTransform;
	public void Awake ()
	{
		rectTransform = GetComponent<RectTransform>();
		normalPosition = GetComponent<RectTransform>().anchoredPosition;
		normalTextPosition = caption.GetComponent<RectTransform>().anchoredPosition;
	}
	
	public IEnumerator Show(string text)
	{
		gameObject.SetActive(true);
		caption.text = text;
		anim.Play();
		yield return new WaitForStreamEvent(inputController.anyTouch);
		gameObject.SetActive(false);
	}

	public IEnumerator ShowTransiently(string text, float time, bool onTop)
	{
		// Empty or repeated text shows nothing. After the wait, the bubble hides only if no newer
		// text replaced it. Example: A is shown, B arrives a second later; when A's wait ends
		// cachedText is B, so B stays visible.
		if (text != cachedText && text.Length > 0)
		{
			gameObject.SetActive(true);
			caption.text = text;
			anim.Play();
			cachedText = text;
			yield return new BattleWait(time);
			if (cachedText == text)
			{
				gameObject.SetActive(false);
			}
		}
	}

	public void ShowInstant(string text)
	{
	if (text != cachedText && text.Length > 0)
		{
			gameObject.SetActive(true);
			caption.text = text;
			anim.Play();
			cachedText = text;
		}
	}

	public IEnumerator ShowAdvanced(string text, string id, bool flip, bool refill = true)
	{
		Debug.Log(@"show advanced" + text);
		if (refill)
		{
			gameObject.SetActive(true);
			anim.Play();
		}
		// Flip runs even when refill is false, so the layout updates without replaying the
		// animation.
		Flip(flip);
		if (bubbleType == BubbleType.AdviceMedium)
		{
			icon.SetSprite(TagEnum.battle_ui, id == string.Empty ? "weaponer" : id);
			icon.SetNativeSize();
		}
		if (text != cachedText && text.Length > 0)
		{
			gameObject.SetActive(true);
			anim.Play();
			caption.text = text;
			cachedText = text;
			// The 0.4s wait only happens when new text was set.
			yield return ic.view.GetWait(0.4f);
		}
	}

	private void Flip(bool flip)
	{
		// flip true uses the normal position, normal text position and unmirrored background;
		// false uses the flip positions and mirrors the background horizontally. The preset
		// heights replace only y.
		var targetPos = flip ? normalPosition: flipPosition;
		switch (verticalPosition)
		{
			case BubblePosition.none:
				break;
			case BubblePosition.top:
				targetPos.y = topPosition;
				break;
			case BubblePosition.middle:
				targetPos.y = middlePosition;
				break;
			case BubblePosition.bottom:
				targetPos.y = bottomPosition;
				break;
			default:
				break;
		}
		// After ShiftPopup, Flip leaves the bubble's position alone until Clear resets NewPos.
		if (!NewPos)
		{
			rectTransform.anchoredPosition = targetPos;
		}
		bg.GetComponent<RectTransform>().localScale = flip? Vector3.one: flipScale;
		caption.GetComponent<RectTransform>().anchoredPosition = flip? normalTextPosition : flipTextPosition;
	}

	public void ShiftPopup()
	{
		// Moves the bubble 100 units left of its starting position, not of its current one.
		rectTransform.anchoredPosition = new Vector3(normalPosition.x - 100, normalPosition.y, normalPosition.z);
		NewPos = true;
	}
	public void Clear()
	{
		caption.text = string.Empty;
		cachedText = "trash";
		NewPos = false;
		gameObject.SetActive(false);
	}
}
