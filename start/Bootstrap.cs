// The start's stand-in for the player's first scene (scene 0): PerformanceChecker picks the quality level by memory and loads the main scene "Test"; and the main scene's hidden FPS counter.
using UnityEngine;

public static class Bootstrap
{
	public static void Start()
	{
		QualitySettings.names = new[] { "low", "high" }; // the project's quality levels, under the names PerformanceChecker looks for
		EngineHost.RegisterScene("Test", () => MainScene.Build());
		EngineHost.Create<PerformanceChecker>("PerformanceChecker");
	}

	/// <summary>The main scene's hidden FPS counter and the area whose triple tap shows or hides it.</summary>
	public static void FpsCounter(Transform scene)
	{
		var view = EngineHost.Create<FPSCounterView>("FPSCounter", scene);
		var area = EngineHost.Create<ActivateFPSCounter>("ActivateFPSCounter", scene);
		area.FPSCounterView = view;
		area.FPSObject = view.gameObject;
	}
}
