/*
 * Shows tournament registration state by binding to the RegistrTournamentScript singleton on
 * Start. Status updates enable the subscribe button only in readySubscribing and show the checker
 * only once subscribed. Timer ticks rewrite the status text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EnterTournamentHandler : MonoBehaviour
{
    public Modificatorhandler ModifWindow;
    public Image RewardIcon;
    public Image MarkerImg;
    public Text RewardText;
    public Text StatusText;
    public Button SubscribeButton;
    public Image CheckerImage;
    /// <summary>
    /// Collects the Bind connections so OnDestroy can disconnect them.
    /// </summary>
    private readonly ConnectionCollector connections = new ConnectionCollector();
    // Start is called before the first frame update
    void Start()
    {
        ModifWindow.Init();
        connections.add = RegistrTournamentScript.Instance.RegistrationStatus.Bind(stat =>
        {
            SubscribeButton.interactable = stat == RegStatus.readySubscribing;
            CheckerImage.gameObject.SetActive(stat == RegStatus.subscribed);
        });
        SubscribeButton.ClickStream("TapButton").Listen(() =>
        {
            var b = RegistrTournamentScript.Instance.Subscribe();
        });
        connections.add = RegistrTournamentScript.Instance.PublicTimer.Bind(time =>
        {
            string startAnount = "Registration time";
            // The label is read from the status on each timer tick, so a status change alone does
            // not update it.
            if (RegistrTournamentScript.Instance.RegistrationStatus.value == RegStatus.technicalTimer)
                startAnount = "It will be ready in";
            // For example, 1 day 2 h 3 min 4 s prints as 01:02:03:04.
            StatusText.text = startAnount+"\n"+String.Format("{0:00}:{1:00}:{2:00}:{3:00}", time.Days, time.Hours, time.Minutes, time.Seconds);
        });
    }

    void OnDestroy()
    {
        connections.DisconnectAll();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
