// The start's stand-in for the dialogue layer of the main scene: the speech bubbles under the BubbleController, the actor prefabs under Resources/Prefabs/DialogueView that the design data's cutscenes name, and the tutorial targets on the menu's buttons.
using UnityEngine;
using UnityEngine.UI;

public static class Dialogues
{
	public static void Build(DialogueController dialogues, MainMenu menu)
	{
		menu.dimNode.gameObject.AddComponent<Button>(); // a tap on the dim moves a dialogue on
		foreach (var type in new[] { BubbleType.AdviceBig, BubbleType.AdviceMedium })
		{
			var bubble = EngineHost.Create<TutorialPopup>(type.ToString(), dialogues.bubbles.transform);
			bubble.bubbleType = type;
			bubble.gameObject.SetActive(false);
		}
		foreach (var character in new[] { "bear", "frog" })
			Prefabs.Prefab<DialogueView>("Prefabs/DialogueView/" + character);
	}

	/// <summary>A button the tutorial highlights or forces a press on (MainMenu.GetTutorialItem finds it by id); as in the scene, it has its own animator and image.</summary>
	public static void Target(Component on, string id)
	{
		on.gameObject.AddComponent<Animator>();
		on.gameObject.AddComponent<Image>();
		var target = on.gameObject.AddComponent<TutorialTarget>();
		target.tutorialId = id;
	}
}
