/*
 * Shows an overwrite warning whose confirm button becomes usable only after the player types the
 * localized "confirm" word. Pressing it runs the supplied action and closes the popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class ConfirmOverwritePopup : PopupWindow<Action>
{
    public Text     header;
    public Text     warning;
    public Text     yesText;
    public InputField input;
    public Button   yes;
    public Button   close;



    public void Awake()
    {
        header.Localize("confirm", LocalizationDataType.ui);
        warning.Localize("confirm_save_overwrite", LocalizationDataType.ui);
        yesText.Localize("button_yes", LocalizationDataType.ui);
    }

    public override void Show(bool s, Action onConfirmed)
    {
        base.Show(s, onConfirmed);

        if (s)
        {
            // Clears any text left from a previous showing, so each confirmation has to be typed
            // again.
            input.text = string.Empty;
            connectionCollector.Add(yes.BindClick(() =>
            {
                onConfirmed();
                AnimationClose();
            }));

            connectionCollector.Add(close.BindClick(AnimationClose));

            // The typed text is uppercased before comparing, so a match needs the localized word
            // itself in capitals.
            connectionCollector.Add(input.OnValueChangeAsObservable().Subscribe(val => yes.interactable = val.ToUpper()== Localization.GetLocale("confirm", LocalizationDataType.ui)));
        }
    }
}
