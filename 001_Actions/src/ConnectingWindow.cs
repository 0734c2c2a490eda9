/*
 * Shows a loading label and polls once per frame until SpriteProvider's download progress reaches
 * 1, then deactivates the window and requests unloading of unused assets.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ConnectingWindow : PopupWindow<UniRx.Unit>
{
	public Button        goOfflineButton;
	public Button        onlineButton;
	public Text          connectionState;
	public GameObject    modeWindow;
	public GameObject    syncWindow;
	public Image         bg;
	public Stream<bool>  useServer = new Stream<bool>();

	IEnumerator Start()
	{
		connectionState.text = "Loading...";
		while (SpriteProvider.downloadInProgress.value < 1)
		{
			yield return 0;
		}
		
		gameObject.SetActive(false);
		yield return Resources.UnloadUnusedAssets();
	}
}
