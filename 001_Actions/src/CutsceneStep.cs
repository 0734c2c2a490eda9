/*
 * Serializable definition of one cutscene step: character and animation, a textLink into the
 * cutscene localizations, timing, UI visibility, bubble, sound and custom actions. The
 * JSON-ignored localization and text properties resolve the displayed text each time they are
 * read.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CutsceneStep
{
	public string character;

	public string animation;

	public string textLink;

	public bool wait;

	public float skipIgnoreTime;

	public bool blockUIPresses;

	public bool characterFlip;
	public bool textboxOnTop;

	public string highlightObject = String.Empty;

	public bool dim = true;

	public bool showHands;
	public bool showHp;

	public string card;

	public bool giveSwap;

	public List<TutorialUtils.AnimationCustomAction> customActions = new List<TutorialUtils.AnimationCustomAction>();

	public float duration;

	public UIVisibilityState uiState;
	public UIVisibilityState uiOverride;
	public bool overridesUI;

	public string sound;

	public BubbleType bubbleType;

	public BubblePosition bubblePosition;

	public float bubbleDelay;

	public string localyticsStage;

	[Newtonsoft.Json.JsonIgnore]
	public BaseLocalization localization
	{
		get
		{
			// Runs a linear search on each read; when nothing matches, it returns
			// BaseLocalization.empty.
			return LocalizationManager.instance.cutscenes.Find(val => val.ID == textLink) ?? BaseLocalization.empty;
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public string text
	{
		get
		{
			// A null or empty textLink skips the lookup and returns an empty string.
			return !String.IsNullOrEmpty(textLink) ? this.localization.GetValue("Title") : String.Empty;
		}
	}
}
