using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A monster model asset: the base prefab and the skin parts it can wear, one list of options per
/// custom node of the prefab.
/// </summary>
public class EnemyDescriptor : ScriptableObject
{
	public GameObject basePrefab;
	public List<CustomizationInfo> customizations = new List<CustomizationInfo>();
}
