/*
 * Counts consecutive enemy deaths whose last hit has a sourceDamage of zero, and pops up a short
 * congratulation for the streak. The first such kill starts a coroutine that waits half a second
 * so more kills can add to the count. It then fills the headline, description and color from that
 * count and resets the counter. While shown is true, a non-matching death leaves the counter alone
 * and no second popup starts.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using Random = UnityEngine.Random;

public class Congratulation : MonoBehaviour
{
	public             Text       topText;

	public             Text       descriptionText;

	public             GameObject parent;

	public             Color32 well;
	public             Color32 sumptuously;
	public             Color32 unbelievable;
	
	private bool shown;
	
	private ConnectionCollector collector = new ConnectionCollector();
	
	Cell<int> deathStreak = new Cell<int>();
	
	private TimeSpan deltaStreakTime = new TimeSpan(1000L);
	
	ReactiveProperty<DateTime> lastTime = new ReactiveProperty<DateTime>();

	void Awake()
	{
		// The subscription is kept in collector so OnDestroy can disconnect it.
		collector.add = GameController.instance.primalBody.instanceController.enemies.enemyDead.Listen(val =>
		{
			if (val.lastHitReceived != null && val.lastHitReceived.info != null &&
			    (int) val.lastHitReceived.info.sourceDamage == 0)
			{
				deathStreak.value++;

				if (!shown)
				{
					StartCoroutine(ShowСongratulation());
				}
				
			}
			else if (!shown)
			{
				deathStreak.value = 0;
			}
		});
	}

	void OnDestroy()
	{
		collector.DisconnectAll();
	}

	void OnDisable()
	{
		Debug.Log("OnDisable()");
		shown = false;
		// Scale zero hides the panel until Show tweens it back to 1.
		parent.transform.localScale = new Vector3(0,0,0);
	}

	IEnumerator ShowСongratulation()
	{
		shown = true;
		
		yield return new WaitForSeconds(0.5f);
		
		// Example: three qualifying kills within the half second give val 3, which selects the
		// default headline, a description built with 3, and the unbelievable color.
		int val = deathStreak.value;
		
		topText.text =  GetTextStreak(val,0);
			
		descriptionText.text = GetTextStreak(val,1);
		
		topText.color = GetColorText(val);

		StartCoroutine(Show());
		
		deathStreak.value = 0;
	}

	IEnumerator StartStreak()
	{
		yield break;
	}

	string GetTextStreak(int val, int type)
	{
		if (type == 0)
		{
			switch (val)
			{
				case 1: return "ХОРОШО!";
				case 2: return "ВЕЛИКОЛЕПНО!";
				default: return "НЕВЕРОЯТНО!";
			}
		}
		else
		{
			switch (val)
			{
				case 1: return "Убил монстра способностью!";
				case 2: return "Убил 2х монстров способностью!";
				default: return "Убил "+val+"х монстров способностью!";
			}
		}
	}

	Color GetColorText(int val)
	{
		switch (val)
		{
				case 1: return well;
				case 2: return sumptuously;
				default: return unbelievable;
		}
	}

	IEnumerator Show()
	{
		parent.transform.DOScale(1f, .25f);

		yield return new WaitForSeconds(2f);

		parent.transform.DOScale(0f, .15f);
		
		shown = false;
	}
}
