using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tells the player the deck is incomplete and offers a jump to the card menu.
/// </summary>
public class IncompleteBuild : PopupWindow<UniRx.Unit>
{
    public Button closeButton;
    public Button processButton;

    public Text captionText;
    public Text buttonText;
    
    public override void Fill(UniRx.Unit nothing)
    {
        captionText.text = Localization.GetLocale("nodeInfo.incompleteBuild", LocalizationDataType.ui);
        Localization.Localize(buttonText, "button_ok", LocalizationDataType.ui);

		connectionCollector.Add(closeButton.ClickStream("TapButton").Listen(Hide));
        // Switches to the cards menu silently, without fades, then closes every popup so none
        // covers the menu.
        connectionCollector.Add(processButton.ClickStream("TapButton").Listen(() =>
        {
            gameController.PushCommand(new SwitchMenu(MenuCategory.Cards, false, false, _silent: true), false);
            PopupController.CloseAll();
        }));
    }
}
