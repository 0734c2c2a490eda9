/*
 * Holds a region name together with a button.
 */
using UnityEngine;
using UnityEngine.UI;

public class RegionMarker : InstanceBehaviour
{
    public string regionName;
    public Button click;
}
