/*
 * Drives a tournament screen from a registration status and a countdown. StartTimer reads the
 * status and an end time from the tournament. If that time is not yet past, it starts a countdown;
 * otherwise a coroutine polls until the data is usable. When the countdown fills, StartTimer runs
 * again, so the cycle repeats. Status changes show or hide the screen's objects, and PublicTimer
 * publishes the countdown value as a TimeSpan.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RegistrTournamentScript : MenuScreen
{
    public GameObject RewardedObject;
    public GameObject SubscribeTournameObject;
    public GameObject MapTournament;
    public GameObject Content;


    /// <summary>
    /// Set in Start; null until then.
    /// </summary>
    public static RegistrTournamentScript Instance;

    public readonly ConnectionCollector Collector = new ConnectionCollector();
    /// <summary>
    /// Holds only the countdown's subscriptions and is cleared whenever a new countdown starts.
    /// </summary>
    public readonly ConnectionCollector TimeCollector = new ConnectionCollector();
    public ForwardAccumulator Timer = new ForwardAccumulator();
    public Cell<TimeSpan> PublicTimer = new Cell<TimeSpan>();
    public Cell<RegStatus> RegistrationStatus = new Cell<RegStatus>();

    private void Start()
    {
        Instance = this;
    }

    public void StartTimer(DynamicGameData dgData)
    {
        RegistrationStatus.value = primalBody.tournament.TournamentRegistrStatus(dgData, primalBody);
        DateTime timerEndedParametr = primalBody.tournament.TournamentOtherPouse(dgData, primalBody);

        if (timerEndedParametr >= DateTime.Now)
            TimerChecker(timerEndedParametr, dgData);
        else
            StartCoroutine(WhiteForError(dgData));
    }

    public void TimerChecker(DateTime timerEndedParametr, DynamicGameData dgData)
    {
        TimeCollector.DisconnectAll();
        // The duration is the seconds left until the end time; an end 90 seconds from now gives a
        // 90-second accumulator.
        Timer = new ForwardAccumulator(primalBody.floatTime.diff, (float)(timerEndedParametr - DateTime.Now).TotalSeconds);
        Timer.Restart();

        TimeCollector.add = Timer.revertedAbsoluteProgress.Bind((double time) => {
            // A negative value completes the timer at once.
            if (time < 0)
                Timer.ForceComplete();
            // While the tournament is enabled, a value of at least 1 and under 3 sets the
            // tournament date to DateTime(1, 1, 1).
            if (time >= 1 && time < 3 && RegistrationStatus.value == RegStatus.turnamentEnabled)
                primalBody.tournament.date = new DateTime(1, 1, 1);

            PublicTimer.value = TimeSpan.FromSeconds(time);
        });

        TimeCollector.add = Timer.filled.Listen(() => {
            StartTimer(dgData);
        });

        // Each countdown binds ShowTournament again; the earlier binding goes away with
        // TimeCollector.DisconnectAll.
        TimeCollector.add = RegistrationStatus.Bind(ShowTournament);
    }

    private void OnEnable()
    {

    }

    private void ShowTournament(RegStatus stat)
    {
        // An Error status leaves every object as it was.
        if (stat != RegStatus.Error)
        {
            SubscribeTournameObject.gameObject.SetActive(stat == RegStatus.readySubscribing || stat == RegStatus.subscribed);
            Content.SetActive(stat == RegStatus.rewardTimer || stat == RegStatus.turnamentEnabled);
            MapTournament.SetActive(stat == RegStatus.turnamentEnabled);

            RewardedObject.SetActive(stat == RegStatus.rewardTimer);
        }
    }

    public bool Subscribe()
    {
        // The result of registrationForTournament is returned unchanged.
        bool eror = primalBody.tournament.registrationForTournament(primalBody);
        return eror;
    }

    public void FightEnter()
    {
        // Runs a 0.4-second fade-out through the game controller's producer.
        gameController.deprecatedProducer.Execute(GoToMarker());
    }

    IEnumerator GoToMarker()
    {
        yield return VisualsManager.instance.FadeOutCoro(0.4f);
    }

    IEnumerator WhiteForError(DynamicGameData dgData)
    {
        int check = 0;

        // When registration is not possible, it waits one frame and goes back to StartTimer
        // without polling.
        if (!primalBody.tournament.canRegistration(primalBody))
        {
            yield return null;
            StartTimer(dgData);
            yield break;
        }

        Debug.LogError("Error invalid time value => start rewrite time value");
        var checkTime = primalBody.tournament.TournamentOtherPouse(dgData, primalBody);
        // Polls every 0.2 seconds of real time, reading the end time and status again, as long as
        // the status is Error or the end time is already past.
        while (RegistrationStatus.value == RegStatus.Error || checkTime < DateTime.Now)
        {
            Debug.LogError("error parse date");
            checkTime = primalBody.tournament.TournamentOtherPouse(dgData, primalBody);
            RegistrationStatus.value = primalBody.tournament.TournamentRegistrStatus(dgData, primalBody);

            Debug.LogError("rewritable timer value");
            check++;
            yield return new WaitForSecondsRealtime(0.2f);
        }

        Debug.LogError("rewrite ended. Restart");
        StartTimer(dgData);
    }
}
