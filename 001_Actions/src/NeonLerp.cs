/*
 * Declares a MonoBehaviour whose Awake method does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class NeonLerp : MonoBehaviour {
    
    void Awake()
    {
    }
}
