using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// The speech bubbles of dialogues and battle hints: one TutorialPopup of each BubbleType placed
/// under it. One bubble speaks at a time: showing a text in one clears the others.
/// </summary>
public class BubbleController : MonoBehaviour
{
	TutorialPopup[] popups;

	TutorialPopup[] all
	{
		get { return popups ?? (popups = GetComponentsInChildren<TutorialPopup>(true)); }
	}

	TutorialPopup Popup(BubbleType type)
	{
		return all.FirstOrDefault(p => p.bubbleType == type);
	}

	void ClearOthers(TutorialPopup keep)
	{
		foreach (TutorialPopup popup in all)
			if (popup != keep)
				popup.Clear();
	}

	/// <summary>
	/// Shows text in the big bubble until the next touch.
	/// </summary>
	public IEnumerator Show(string text)
	{
		TutorialPopup popup = Popup(BubbleType.AdviceBig);
		ClearOthers(popup);
		return popup.Show(text);
	}

	/// <summary>
	/// Shows text in the medium bubble for time seconds of battle time.
	/// </summary>
	public IEnumerator ShowTransiently(string text, float time, bool onTop)
	{
		TutorialPopup popup = Popup(BubbleType.AdviceMedium);
		ClearOthers(popup);
		return popup.ShowTransiently(text, time, onTop);
	}

	/// <summary>
	/// After delay seconds, shows text in the bubble of type at position; id is the speaker (the
	/// medium bubble's icon), flip false mirrors the bubble, refill shows it again if hidden.
	/// </summary>
	public IEnumerator ShowAdvanced(string text, BubbleType type, BubblePosition position, string id, bool flip, bool refill, float delay)
	{
		if (delay > 0f)
			yield return new BattleWait(delay);
		TutorialPopup popup = Popup(type);
		ClearOthers(popup);
		popup.verticalPosition = position;
		yield return new CoroProcess(popup.ShowAdvanced(text, id, flip, refill));
	}

	/// <summary>
	/// Moves the bubble of type aside, for a speaker standing at slot position.
	/// </summary>
	public void ShiftPopup(int position, BubbleType type)
	{
		Popup(type).ShiftPopup();
	}

	public void Clear()
	{
		foreach (TutorialPopup popup in all)
			popup.Clear();
	}
}
