/*
 * Drives a connection overlay from reactive game state and destroys itself in Start when the
 * server is unused. One binding sets the caption to the other-client text or the connecting text.
 * A second binding combines nine streams to decide whether the overlay and its picture are
 * visible, and which sprite the picture uses. Bindings end only in OnDestroy, so they keep running
 * while the overlay is inactive and can turn it back on.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;
using UniRx;

public class ConnectionStatus : MonoBehaviour
{
    public static EmptyStream clickStream;

	public Image connectImage;


	public string[] namePic;

	ConnectionCollector connections = new ConnectionCollector();
	
	void Start()
	{
		var SC = ServerController.instance;
		
		if (!SC.useServer)
		{
			Destroy(gameObject);
			return;
		}

		var text = GetComponentInChildren<Text>(true);
        
        GameController.instance.anotherClientAuth.Select(anotherClient => new { anotherClient }).Bind(obj =>
        {
	        if (obj.anotherClient)
	        {
		        text.text = Localization.GetLocale("anotherclient", LocalizationDataType.ui).Replace("\\n", "\n");
		        connectImage.SetActiveSafe(false);
	        }
	        else
	        {
		        text.text = Localization.GetLocale("connecting", LocalizationDataType.ui);
		        connectImage.SetActiveSafe(true);
	        }
        }).AddTo(connections);

        SC.connected.CombineBind(GameController.instance.anotherClientAuth, 
	        SC.needShowLostConnection, 
	        GameController.instance.suspendReconnect,
	        DialogueController.inst.stateData.active,
            GameController.instance.connectionStep,
	        PurchaseAPI.processingPurchase,
	        ServerController.Connected,
	        ReconnectView.noconnect, 
	        (connected, anotherClient, needShow, suspendReconnect, tutor, connectionStep, processingPurchase, tcpConnect, noconnect) =>
        {
            // Shown in two cases, in both only while the loader view is hidden: when reconnect is
            // not suspended, no dialogue is active and the step is ApplyBody or the
            // lost-connection notice is wanted; or when anotherClient is set without suspension. A
            // running purchase shows it regardless.
            var enable = (!suspendReconnect && !tutor && (connectionStep == ConnectionStep.ApplyBody || needShow) || anotherClient && !suspendReconnect) && !GameController.instance.loader.view.activeSelf || processingPurchase;
            gameObject.SetActive(enable);
	        var pic = enable && (!tcpConnect || (!processingPurchase && !anotherClient));
	        connectImage.SetActiveSafe(pic);
	        if (pic)
	        {
	            connectImage.SetSprite(TagEnum.reconnect_ui, GetNameSprite(connectionStep, tcpConnect, noconnect));
            }
        }).AddTo(connections);
    }

	void OnDestroy()
	{
		connections.DisconnectAll();
	}

	/// <summary>
	/// namePic needs four entries: index 3 when offline with noconnect set, 0 when offline
	/// otherwise, 1 for steps Before and ApplyBody, and 2 for later steps.
	/// </summary>
	private string GetNameSprite(ConnectionStep step, bool connected, bool noconnect)
	{
		if (!connected && noconnect)
		{
			return namePic[3];
		}
		if (!connected)
		{
			return namePic[0];
		}
		if (step == ConnectionStep.Before || step == ConnectionStep.ApplyBody)
		{
			return namePic[1];
		}
		else
		{
			return namePic[2];
		}
	}
}
