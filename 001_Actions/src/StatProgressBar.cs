/*
 * Drives an HP-style bar. Show toggles visibility and animator triggers and makes the default
 * HpBar's front image the fill target. SetDigit writes the hp/max text while the bar is visible,
 * and setting fillAmount animates the fill toward the new value. Only one fill coroutine runs at a
 * time, since each new value or visibility change stops the previous one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class StatProgressBar : MonoBehaviour
{
	public Image barImg;
	public Animator anim;
	public Text digit;

	public Cell<bool> isVisible = new BoolCell(false);

	private Coroutine currentCoroutine;

	public HpBar node;
	public HpBar defaultHp, eliteHp, bossHp;

	public GameObject effectNode;

	void Awake()
	{
		anim = gameObject.GetComponent<Animator>();
	}

	public float fillAmount
	{
		get
		{
			return barImg.fillAmount;
		}
		set
		{
			if (currentCoroutine != null) {
				StopCoroutine(currentCoroutine);
			}
			// Coroutines cannot start on an inactive object, so a value set while inactive is
			// dropped.
			if (gameObject.activeInHierarchy)
			{
				currentCoroutine = StartCoroutine(SetProgressBar(value));
			}
		}
	}

	public void Show(bool isActive)
	{
		// Repeated calls with the same state return early, so triggers fire only on changes.
		if (isVisible.value == isActive)
			return;

		isVisible.value = isActive;

		if (currentCoroutine != null) {
			StopCoroutine(currentCoroutine);
		}

		if (isActive) {

			defaultHp.gameObject.SetActive(true);

			node = defaultHp;


			anim.SetTrigger("Show");
		}
		else
			anim.SetTrigger("Hide");

		if (node != null)
		{
			barImg = node.front;
			node.gameObject.SetActive(isActive);
		}
	}

	public void SetDigit(double hp, double max)
	{
		if (!isVisible.value)
			return;

		digit.text = Utils.GetNumberRepresentation(hp) + "/" + Utils.GetNumberRepresentation(max);
	}

	private IEnumerator SetProgressBar(float relative)
	{
		if (barImg == null) yield break;

		var prevFill = barImg.fillAmount;
		var positive = relative > prevFill;

		// hit anim
		var timeTotal = 0.8f;
		var time = 0f;

		// Hit plays only when the fill decreases from a nonzero value.
		if (!positive && prevFill > 0)
			anim.SetTrigger("Hit");

		// The loop overwrites this on its first pass; it remains only if the bar is hidden and the
		// loop breaks immediately.
		barImg.fillAmount = relative;

		while (time < timeTotal) {

			if (!isVisible.value)
				break;

			time += Time.deltaTime;

			var tt = time/timeTotal;
			barImg.fillAmount = Mathf.Lerp(prevFill, relative, Utils.EaseElasticOut(tt));
			yield return null;
		}

		currentCoroutine = null;
	}
}
