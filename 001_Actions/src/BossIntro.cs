/*
 * After a 0.5 s delay, shows this object, plays its animation, and hides it 2.5 s later.
 */
using System.Collections;
using UnityEngine;

public class BossIntro : MonoBehaviour
{

	public Animation					anim;

	public IEnumerator					Play()
	{
		yield return new WaitForSeconds(0.5f);
		gameObject.SetActive(true);
		anim.Play();
		yield return new WaitForSeconds(2.5f);
		gameObject.SetActive(false);
	}
}
