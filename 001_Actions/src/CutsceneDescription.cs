/*
 * Serializable cutscene definition holding a name, a step list that starts empty, a postAction,
 * restore-after-restart settings with a menu category, and a localyticsName.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CutsceneDescription
{
	public string name;

	public List<CutsceneStep> steps = new List<CutsceneStep>();

	public TutorialUtils.AnimationCustomAction postAction;

	public bool restoreAfterRestart;
	public MenuCategory restoreMenuCategory;

	public string localyticsName;
}
