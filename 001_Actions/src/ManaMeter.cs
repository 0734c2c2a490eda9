/*
 * Binds a mana cell to a gauge: each change of the whole-number value tweens the fill and divisor,
 * then updates the text and plays a Punch animation. The mana icon fades in and the divisor fades
 * out across the top 15% of the range.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ManaMeter : MonoBehaviour
{
	public AbstractGrid fillMeter;
	public Text value;
	public Image manaGage;
	public Image rageGage;
	public Image divisor;
	public Image highlighter;
	public CanvasGroup manaIcon;
	public CanvasGroup rageIcon;
	public RectTransform fillNode;
	public RectTransform manaContent;
	public Animator animator;
	ConnectionCollector collector = new ConnectionCollector();

	public IDisposable bindView(ICell<double> amount, double maxMana)
	{
		Tween tween = null;
		Tween fillTween = null;
        var canvasGroup = highlighter.GetComponent<CanvasGroup>();
        var diviserCanvas = divisor.GetComponent<CanvasGroup>();    
		
		float last = 0;
		int lastInt = 0;
		// Bindings go into the shared collector that is returned, so disposing it drops every
		// binding made through this meter.
		collector.Add(amount.Bind(val =>
		{
			var amt = (float)(val / maxMana);
		    if (lastInt != (int)val)
		    {
		        // Killing the running tween stops a stale value from finishing after a newer one.
		        if(fillTween != null)
		            fillTween.Kill();
                fillTween = DOVirtual.Float(lastInt/20f, amt, 0.15f, SetManaAmount).SetEase(Ease.InExpo).OnComplete(()=> SetManaText(val));
		        lastInt = (int)val;
		    }
		    if (amt < last)
			{
			}
			if (amt > 0.85f)
			{
				// For example, amt 0.925 gives n = 1 - 0.075/0.15 = 0.5, so the icon and divisor
				// are both at half alpha; at amt 1 the icon is at 1 and the divisor at 0.
				var n = (1 - ((amt - 0.85f) / 0.15f));
                manaIcon.alpha = (1 - n);
			    diviserCanvas.alpha = n;
			}
            else
            {
                diviserCanvas.alpha = 1;
                manaIcon.alpha = 0;
            }
			
			last = amt;
		}));
		return collector;
	}

    void SetManaText(double val)
    {
        value.text = ((int)val).ToString();
        animator.SetTrigger("Punch");
    }

    void SetManaAmount(float interpolated)
    {
        manaGage.fillAmount = interpolated;
        // Moves the divisor to the filled edge: fill node width times the fill fraction.
        divisor.rectTransform.anchoredPosition = new Vector3(fillNode.sizeDelta.x * interpolated, divisor.rectTransform.anchoredPosition.y);
    }
}
