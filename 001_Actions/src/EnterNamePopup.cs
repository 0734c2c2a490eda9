/*
 * Popup that checks a typed nickname on every edit, shows one localized warning and enables the
 * confirm button only when the name passes. Confirming stores the name in primalBody.nick, sends a
 * SetNameMessage and a DisableTutorMessage for the enterNameNeeded tutor, and closes the popup
 * with its animation; the close button only closes it.
 */
using System;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using System.Linq;

public class EnterNamePopup : PopupWindow<string>
{
	public Text header;
	public Text yesText;
	public Text warning;
	public InputField input;
	public UnityEngine.UI.Button yes;
	public UnityEngine.UI.Button close;

	public void Awake()
	{
		input.OnValueChangeAsObservable().Subscribe(val => 
		{
			bool state = true;	// correct
			warning.text = String.Empty;
			// Both sides are lowercased, and empty swear entries are dropped because Contains with
			// an empty string matches every name. This scan runs on every edit, before the other
			// checks.
			bool isSwearContains = LocalizationManager.instance.swears.Select(swear => swear.GetValue().ToLower()).Where(s => !string.IsNullOrEmpty(s)).Any(val.ToLower().Contains);
			// The checks run in order and only the first failure sets the warning; for example, a
			// 20-character name that also contains a swear shows only name_too_long.
			if (String.IsNullOrEmpty(val))
			{
				Localization.Localize(warning,"name_empty", LocalizationDataType.ui);
				state = false;
			}
			else if (val.Length > 16)
			{
				Localization.Localize(warning, "name_too_long", LocalizationDataType.ui);
				state = false;
			}
			else if (!Regex.IsMatch(val, @"^[a-zA-Z0-9а-яА-Я_ ]+$"))
			{
				Localization.Localize(warning, "name_incorrect_symbols", LocalizationDataType.ui);
				state = false;
			}
			else if (isSwearContains)
			{
				Localization.Localize(warning, "name_swear", LocalizationDataType.ui);
				state = false;
			}
			// The warning was cleared at the start of the handler, so it only ever shows the
			// current failure.
			yes.interactable = state;
		});
		yes.ClickStream("TapButton").Listen(() =>
		{
			// The nick is set locally before the messages are sent.
			primalBody.nick.value = input.text;
			new SetNameMessage{ nick = input.text}.Send();
			new DisableTutorMessage{tutorId = "enterNameNeeded"}.Send();
			AnimationClose();
		});
		close.ClickStream("TapButton").Listen(AnimationClose);

		Localization.Localize(header, "enter_your_name", LocalizationDataType.ui);
		Localization.Localize(yesText, "confirm", LocalizationDataType.ui);
	}


}
