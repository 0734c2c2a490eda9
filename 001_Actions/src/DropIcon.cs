using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A resource piece dropped by a dead monster: it is thrown out at an angle, then flies to the
/// collector until it is recycled.
/// </summary>
public class DropIcon : InstantiatableInPool
{
	public Image icon;
	public Text count;
	public Transform collectorNode;

	public float throwTime = 0.4f;
	public float flyTime = 0.6f;

	public void Fill(RewardResources reward, float angle)
	{
		if (count != null)
			count.gameObject.SetActive(false);
		StartCoroutine(Fly(new Vector3(Mathf.Cos(angle), 1f, Mathf.Sin(angle))));
	}

	IEnumerator Fly(Vector3 direction)
	{
		for (var t = 0f; t < throwTime; t += Time.deltaTime)
		{
			transform.position += direction * Time.deltaTime * 3f;
			yield return null;
		}
		var start = transform.position;
		for (var t = 0f; t < flyTime && collectorNode != null; t += Time.deltaTime)
		{
			transform.position = Vector3.Lerp(start, collectorNode.position, t / flyTime);
			yield return null;
		}
	}
}
