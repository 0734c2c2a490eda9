/*
 * Shows a tournament countdown and sends taps on any button under markerNoda to the tournament
 * script's FightEnter. Start subscribes to the shared PublicTimer and writes each tick as a
 * zero-padded hours:minutes:seconds string. OnDestroy disconnects the timer subscription.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapMarkerTournament: MonoBehaviour
{
    public GameObject markerNoda;    
    public Text Timer;

    public Text ScorePlayer;
    public Image ScoreFillImage;

    private readonly ConnectionCollector connections = new ConnectionCollector();

    private void Start ()
    {        
        connections.add = RegistrTournamentScript.Instance.PublicTimer.Bind( time => {
            this.Timer.text = string.Format("{0:00}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);
        });
        
        var listButtons = markerNoda.GetComponentsInChildren<Button>();
        foreach (var but in listButtons)
            but.ClickStream("TapButton").Listen( RegistrTournamentScript.Instance.FightEnter ); 
        
    }

    void OnDisable()
    {
    }

    void OnDestroy()
    {
        // Releases the PublicTimer binding so the shared timer stops writing into this object's
        // Text after the object is destroyed.
        connections.DisconnectAll();
    }

    void Update () {

    }
}
