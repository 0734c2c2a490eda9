/*
 * Declares a tappable object whose Init and Destroy yield IProcess sequences, with an Alive cell
 * and a Tap action.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public interface ITappable
{
	IEnumerator<IProcess> Init(Transform parent);
	Cell<bool> Alive { get; }
	void Tap();
	IEnumerator<IProcess> Destroy();
}
