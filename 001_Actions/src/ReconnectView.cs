/*
 * Shows a connection status icon picked from namePic by the connection step and the server
 * connection flag, and removes itself when no server is used. After a disconnect lasting over 60
 * seconds, it shows the fourth picture and sets the static noconnect flag.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ReconnectView : MonoBehaviour {

	public static Cell<bool> noconnect = new Cell<bool>(false);

	public Image connectImage;

	public string[] namePic;

	ConnectionCollector connections = new ConnectionCollector();
	

	// Use this for initialization
	void Start () {
		var ser = ServerController.instance;
		if (!ser.useServer)
		{
			Destroy(this.gameObject);
			return;
		}
		connections.add = CellReactiveApi.CombineBind(GameController.instance.connectionStep, ServerController.Connected, (connectionStep, tcpConnect) =>
		{
			connectImage.SetSprite(TagEnum.reconnect_ui, GetNameSprite(connectionStep, tcpConnect));
		});
	}

	void OnDestroy()
	{
		connections.DisconnectAll();
	}

	string GetNameSprite(ConnectionStep step, bool connected)
	{
		if (!connected)
		{
			// Each update while disconnected starts another timer coroutine, and a reconnect
			// clears noconnect.
			StartCoroutine(Process());
			return namePic[0];
		}
		noconnect.value = false;
		if (step == ConnectionStep.NonInit || step == ConnectionStep.ApplyBody)
		{
			return namePic[1];
		}
		return namePic[2];
	}

	IEnumerator Process()
	{
		float time = 0;
		yield return new WaitWhile(() =>
		{
			time+=Time.deltaTime;
			if (time <= 60 && !ServerController.Connected.value)
			{
			return true;
			}
			return false;
		});
		if (time > 60)
		{
			connectImage.SetSprite(TagEnum.reconnect_ui, namePic[3]);
			noconnect.value = true;
		}
	}
}
