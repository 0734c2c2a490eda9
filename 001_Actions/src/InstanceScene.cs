using UnityEngine;

/// <summary>
/// Root of the Instance scene: it holds the battle HUD and visuals, shows or hides the scene, and
/// is the battle clock. While it is shown and a battle is on, every frame runs as many fixed
/// InstanceController steps as the frame time covers, so the replay's tick count depends only on
/// elapsed time.
/// </summary>
public class InstanceScene : MonoBehaviour
{
	public static InstanceScene instance;

	public MainHud mainHud;
	public VisualsManager visuals;

	private float unsteppedTime;

	public MainHud hud
	{
		get { return mainHud; }
	}

	public void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Called once the scene is loaded; the root may still be inactive then.
	/// </summary>
	public void Init()
	{
		instance = this;
		unsteppedTime = 0;
	}

	public void Show(bool state)
	{
		unsteppedTime = 0;
		gameObject.SetActive(state);
	}

	/// <summary>
	/// Stops camera tweens and hides effects left on screen before the scene is hidden.
	/// </summary>
	public void StopAnimationsSoftly()
	{
		visuals.CameraKillTweens();
		visuals.DisableEffects();
	}

	public void Update()
	{
		var ic = GameController.instance.primalBody.instanceController;
		if (!ic.battleOngoing)
			return;
		unsteppedTime += Time.deltaTime;
		while (unsteppedTime >= ic.timeStep && ic.battleOngoing)
		{
			unsteppedTime -= ic.timeStep;
			ic.Step();
		}
	}
}
