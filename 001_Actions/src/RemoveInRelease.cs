/*
 * Destroys its own game object as soon as it wakes.
 */
using UnityEngine;

public class RemoveInRelease: MonoBehaviour {
    private void Awake(){
        Destroy(gameObject);
    }
}
