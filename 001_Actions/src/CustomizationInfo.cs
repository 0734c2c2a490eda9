using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The interchangeable parts for one custom node of a monster model.
/// </summary>
[Serializable]
public class CustomizationInfo
{
	public List<GameObject> options = new List<GameObject>();
}
