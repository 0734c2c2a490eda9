using UnityEngine;

/// <summary>
/// Holds the collectibles lying on the battlefield; when the squad walks on, they are picked up.
/// </summary>
public class CollectibleSpawner : MonoBehaviour
{
	public Transform collectablesNode;

	public void CollectAll()
	{
		if (collectablesNode == null)
			return;
		for (var i = 0; i < collectablesNode.childCount; i++)
			collectablesNode.GetChild(i).gameObject.SetActive(false);
	}
}
