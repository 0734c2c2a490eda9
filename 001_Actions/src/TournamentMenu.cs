/*
 * Tournament menu screen that, after the base setup, fills its header and lock texts from
 * localization keys.
 */
using UnityEngine.UI;

public class TournamentMenu : MenuScreen {

	public Text header;
    public Text lockText;

	public override void Awake () {
		base.Awake();
		header.Localize("menu.tournament");
        lockText.Localize("commingSoon");
    }
}
