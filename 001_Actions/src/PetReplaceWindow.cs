/*
 * Confirmation window for resetting one passive. Awake localizes the fixed texts once. Fill shows
 * the passive in the card view and wires the buttons: no and close only hide the window, while yes
 * resets the passive by its id and then hides it. OnDisable drops these button subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;

public class PetReplaceWindow: InstanceBehaviour {
    public Text header;
    public Text desc;
    public Text yesText;
    public Text noText;
    public Button yesButton;
    public Button noButton;
    public Button closeButton;
    public PetCardView view;
    private ConnectionCollector collector;

    public void Awake() {
        collector = new ConnectionCollector();
        header.Localize("nodeInfo.sendFriend_extract.header");
        desc.Localize("nodeInfo.sendFriend_extract.description");
        yesText.Localize("button_yes");
        noText.Localize("button_no");
    }

    public void Fill(PassiveContainer data){
        view.Fill(data, false);

        // Because hiding clears these listeners, Fill must run again each time the window is
        // reopened.
        collector.add = noButton.ClickStream().Listen(()=>{
            gameObject.SetActive(false);
        });
        collector.add = closeButton.ClickStream().Listen(()=>{
            gameObject.SetActive(false);
        });
        collector.add = yesButton.ClickStream().Listen(()=>{
            primalBody.instanceController.passivesController.Reset(data.id);
            gameObject.SetActive(false);
        });
    }

    public void OnDisable(){
        collector.DisconnectAll();
    }
}
