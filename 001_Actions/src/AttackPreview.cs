/*
 * Holds the UI references for one attack preview; it has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class AttackPreview : MonoBehaviour {
	public int location;
	public Image target;
	public Image resistCross;
	public Text damage;
	public Text[] chances;
	public Animator animator;
}
