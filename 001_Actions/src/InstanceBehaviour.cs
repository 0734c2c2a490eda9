using UnityEngine;

/// <summary>
/// Base of the game's views and controllers: short ways to the scene's single instances and to
/// the current player body. Each is looked up when read, so a replaced body or a reloaded scene
/// is followed.
/// </summary>
public class InstanceBehaviour : MonoBehaviour
{
	public GameController gameController
	{
		get { return GameController.instance; }
	}

	public PrimalBody primalBody
	{
		get { return GameController.instance.primalBody; }
	}

	/// <summary>
	/// The battle of the current body.
	/// </summary>
	public InstanceController ic
	{
		get { return primalBody.instanceController; }
	}

	public StaticGD battleDesign
	{
		get { return GameData.instance.battleDesign; }
	}

	public MainHud mainHud
	{
		get { return MainHud.instance; }
	}

	public IVisualsManager visuals
	{
		get { return VisualsManager.instance; }
	}

	/// <summary>
	/// The same battle view as visuals, under the name the battle uses for it.
	/// </summary>
	public IVisualsManager view
	{
		get { return VisualsManager.instance; }
	}

	public CameraController cameraController
	{
		get { return CameraController.instance; }
	}

	public InputController inputController
	{
		get { return InputController.instance; }
	}

	public ServerController server
	{
		get { return ServerController.instance; }
	}

	public DialogueController tutorial
	{
		get { return DialogueController.inst; }
	}
}
