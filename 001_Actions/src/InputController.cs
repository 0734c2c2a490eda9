using UnityEngine;

/// <summary>
/// Turns the player's touches into streams: touchDown and anyTouch fire when a touch (or a mouse
/// button or key) goes down after none was held. blockAttacks is set while a battle popup is up
/// and taps must not reach the fight.
/// </summary>
public class InputController : MonoBehaviour
{
	public static InputController instance;

	public EmptyStream touchDown = new EmptyStream();
	public EmptyStream anyTouch = new EmptyStream();
	public bool blockAttacks;

	bool held;

	void Awake()
	{
		instance = this;
	}

	void Update()
	{
		bool touching = Input.anyKey || Input.touchCount > 0;
		if (touching && !held)
		{
			touchDown.Send();
			anyTouch.Send();
		}
		held = touching;
	}
}
