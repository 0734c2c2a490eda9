/*
 * Adds a spin to the coin mesh on top of the base collectible drift.
 */
using UnityEngine;

public class Coin : Collectible
{
	public TextMesh value;
	public GameObject coinMesh;
	public float spinCurrent;
	public float spinSpeed = 1f;
	
	public new void Update ()
	{
		base.Update();
		// At spinSpeed 1 this adds 90 degrees per second around the vertical axis.
		spinCurrent += spinSpeed * Time.deltaTime * 90;
		coinMesh.transform.rotation = Quaternion.Euler(0, spinCurrent, 0); 
	}
}
