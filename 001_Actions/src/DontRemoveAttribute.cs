/*
 * Marker attribute with no data; GameController applies it to OnApplicationQuit.
 */
using UnityEngine;

public class DontRemoveAttribute : System.Attribute
{
	public DontRemoveAttribute()
	{

	}
}
