using UnityEngine;
using UnityEngine.UI;

public class BearHp : MonoBehaviour
{
	public Image fill;

	public Image fillHighlight;

	public Text value;

	public GameObject shield;

	public GameObject effectNode;

	public RisingText hit;

	public Animator anim;

	private float previous;

	private int previousAbs;

	private float shieldPrevious = 1f;

	public float hitScale = 1f;

	public bool disableShake;

	/// <summary>
	/// val is the fill fraction and abs is the absolute amount shown. A popup appears only when val
	/// changes. previous starts at 0, so a first call with val 1 and abs 100 shows "+100".
	/// </summary>
	public void SetValue(float val, int abs, bool isLowHp)
	{
		fill.fillAmount = val;
		if (val != previous)
		{
			hit.gameObject.SetActive(true);
			// The colour is chosen by the fraction, but the text is the absolute difference. Going
			// from 80 to 65 shows "-15" in red.
			if (val < previous)
			{
				hit.textView.color = new Color(1f, 0.3f, 0.2f);
				hit.textView.text = (abs - previousAbs).ToString();
			}
			else
			{
				hit.textView.color = new Color(0.4f, 1f, 0.4f);
				hit.textView.text = "+" + (abs - previousAbs);
			}
			if (!disableShake)
			{
				anim.SetBool("danger", isLowHp);
				anim.SetTrigger("hit");
			}
			hit.GetComponent<Animator>().SetTrigger("appear");
		}
		value.text = abs.ToString();
		previous = val;
		previousAbs = abs;
	}

	public void ShieldActive(bool state)
	{
		shield.SetActive(state);
	}
}
