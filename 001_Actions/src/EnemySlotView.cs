/*
 * Mirrors the beingCastUpon value onto the slot's glow circle through a binding set up once in
 * Start.
 */
using UniRx;
using UnityEngine;

public class EnemySlotView : MonoBehaviour
{
	public GameObject glowCircle;
	public GameObject effectNode;
	public Substance<bool> beingCastUpon = new Substance<bool>(); // fx circle is on

	void Start()
	{
		beingCastUpon.Bind(val => glowCircle.SetActive(val));
	}

	private void Update()
	{
		
	}
}
