/*
 * Popup that offers social logins and runs the one the player picks. Awake makes every button
 * publish its login type on selectedStream. When opened, Show also binds the buttons of the
 * connectors in ServerDataSync so that a click starts that connector's login. On success it stores
 * the connector, clears locker and hides the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ServerLoginSelector : PopupWindow<ServerLoginSelector.ServerDataSync>
{
    public Button Google;
    public Button Odnoklasniki;
    public Button Vkontakte;
    public Button DeviceId;
    public Button Fb;
    public GameObject Banned;

    public Stream<LoginType> selectedStream = new Stream<LoginType>();

    /// <summary>
    /// Filled once in Awake. Show looks buttons up here by connector key, so a connector with no
    /// entry makes the indexer throw KeyNotFoundException.
    /// </summary>
    private Dictionary<LoginType, Button> buttonBinding = new Dictionary<LoginType, Button>();

    void Awake()
    {
        buttonBinding.Add(LoginType.Gp, Google);
        buttonBinding.Add(LoginType.Ok, Odnoklasniki);
        buttonBinding.Add(LoginType.Vk, Vkontakte);
        buttonBinding.Add(LoginType.Fb, Fb);
        buttonBinding.Add(LoginType.DeviceId, DeviceId);

        foreach (var pair in buttonBinding)
        {
            // Gives each closure its own copy of the pair.
            var pairCapture = pair;
            pair.Value.BindClick(() => selectedStream.Send(pairCapture.Key));
        }
    }

    public void SetInteractible(bool state)
    {
        Google.interactable = state;
        Fb.interactable = state;
        Odnoklasniki.interactable = state;
        Vkontakte.interactable = state;
        DeviceId.interactable = state;
    }

    public override void Show(bool state, ServerDataSync data)
    {
        gameObject.SetActive(state);
        if (state)
        {
            var selectorCollector = new ConnectionCollector();
            // Disposing the collector makes all five buttons non-interactable and releases each
            // click binding added to it below.
            selectorCollector.add = new DisposableAction(() => SetInteractible(false));
            SetInteractible(true);
            foreach (var connector in data.socialConnectors)
            {
                var connectorCapture = connector;

                selectorCollector.add = buttonBinding[connector.Key].BindClick(() =>
                {
                    connectorCapture.Value.LoginInternal(success =>
                    {
                        if (success)
                        {
                            Logger.Say("startGame  success" + connectorCapture.Key);
                            data.currentSocial.value = connectorCapture.Value;
                            data.locker = false;
                            Show(false, null);
                        }
                        else
                        {
                            // A failed login shows the popup again with the same data, which
                            // builds a fresh collector and re-enables the buttons.
                            Show(true, data);
                        }
                    });
                    // Disposed as soon as a login starts, so further clicks cannot start a second
                    // login through these bindings.
                    selectorCollector.Dispose();
                });
               

            }
            
        }
    }

    /// <summary>
    /// State handed to Show: the connectors to offer by login type, the cell that receives the
    /// chosen connector, and locker, which a successful login sets to false.
    /// </summary>
    public class ServerDataSync
    {
        public bool locker;
        public Dictionary<LoginType, SocialConnector> socialConnectors;
        public Cell<SocialConnector> currentSocial;
    }
}
