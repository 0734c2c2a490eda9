/*
 * Declares a provider of a sprite and a Vector3 position.
 */
using UnityEngine;

public interface ISpriteProvider 
{
	Sprite sprite { get; }
	Vector3 position { get; }
}
