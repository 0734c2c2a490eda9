/*
 * Marks a UI element as a tutorial target, and fills missing rect, button and toggle references
 * from its own GameObject in Awake.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class TutorialTarget : AbstractGameObject {

	public string tutorialId = "none";
	public RectTransform rect;
	public RectTransform nodeToHighlight;
	public Button click;
	public Toggle toggleClick;

	public EmptyStream longTapStream = new EmptyStream();

	[SerializeField]
	private bool HasTutorialAnim;
	public virtual bool  hasCustomAnimation {
		get { return HasTutorialAnim; }
	}

	public virtual void Awake() {
		if (rect == null) {
			rect = GetComponent<RectTransform>();
		}
		if (click == null) {
			click = GetComponent<Button>();
		}
		if (toggleClick == null) {
			toggleClick = GetComponent<Toggle>();
		}
	}

	public void Register() {
		// Adds itself once to the main menu's tutorial list and queues Unregister in connections,
		// so disposing them removes it again.
		Utils.AddIfNotContains(MainMenu.inst.tutorialButtons, this);
		connections.add = Disposable.Create(Unregister);
	}

	public void Unregister() {
		if (MainMenu.inst.tutorialButtons.Contains(this))
			MainMenu.inst.tutorialButtons.Remove(this);
	}
}
