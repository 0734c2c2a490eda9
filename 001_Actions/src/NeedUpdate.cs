/*
 * A popup whose OK button logs a message and, on Android only, opens a store listing through a
 * market URI; each Show replaces the previous click binding.
 */
using UnityEngine;
using UnityEngine.UI;

public class NeedUpdate : PopupWindow<string> 
{
    public Button ok = null;

    public override void Show(bool state, string data)
    {
        connectionCollector.DisconnectAll();
        gameObject.SetActiveFast(state);

        connectionCollector.add = ok.ClickStream(null).Listen(() =>
        {
            Debug.Log("open market");
            if (Application.platform == RuntimePlatform.Android)
            {
                Application.OpenURL("market://details?id=com.minevex.bear");
            }
        });
    }
}
