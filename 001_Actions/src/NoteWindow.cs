/*
 * A note popup: both buttons close it with an animation. Show localizes the header and body from
 * the tuple's two keys, but only when opening.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class NoteWindow : PopupWindow<Tuple<string, string>> {
	public Text header;
	public Text desc;
	public Text yesText;
	public Button yes;
	public Button close;

	public void Awake()
	{
		Localization.Localize(yesText, "button_yes");
		yes.ClickStream("TapButton").Listen(AnimationClose);
		close.ClickStream("TapButton").Listen(AnimationClose);
	}

	public override void Show(bool s, Tuple<string, string> data)
    {
        base.Show(s, data);
        if (!s)
        {
            return;
        }
        Localization.Localize(header, data.Item1);
        Localization.Localize(desc, data.Item2);
    }
}
