/*
 * When enabled, shows fixed tournament progress, handles subscribe taps and shows a countdown; the
 * connections collected here are dropped on disable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RewardTournamentHandler : MonoBehaviour
{
	public Text ScoreText;
	public Text AddedScore;
	public Text TimerText;
	public Image ScoreFillImage;
	public Image Chest1, Chest2;
	public Image CheckSubScribeImg;
	public Button ChestBtn1,ChestBtn2, subscribeBtn;
	private ConnectionCollector collector = new ConnectionCollector();
	int porog = 1000;
	private int seichas = 700;

	private void OnEnable()
	{
		// The float casts avoid integer division: 700/1000 gives a fill of 0.7 instead of 0.
		ScoreFillImage.fillAmount = ((float)seichas / (float)porog);
		ScoreText.text = seichas + "/" + porog;
		collector.add = ZergEngineTools.ClickStream(subscribeBtn, "TapButton").Listen(() =>
		{
			// A visible checkmark means the subscription already succeeded, so further taps are
			// ignored.
			if (CheckSubScribeImg.gameObject.activeSelf)
			{
				return;
			}
			var topSuccess = RegistrTournamentScript.Instance.Subscribe();
			CheckSubScribeImg.gameObject.SetActive(topSuccess);
		});

		collector.add = RegistrTournamentScript.Instance.PublicTimer.Bind((time) =>
		{
			// TimeSpan.Hours excludes whole days, so 1 day 2 h 5 m 3 s shows as 02:05:03.
			TimerText.text = "Next tournament starts in \n" + String.Format("{0:00}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);
		});
		
	}

	private void OnDisable()
	{
		// Releases both handlers added in OnEnable, so they do not pile up each time the object is
		// re-enabled.
		collector.DisconnectAll();
	}

	// Update is called once per frame
	void Update () {
		
	}
}
