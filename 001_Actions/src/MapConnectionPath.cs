/*
 * Stores path settings for map connections: a sprite, step size, default points (0,0)-(1,1) and
 * spawned sprites. ShowPath yields one frame, then ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapConnectionPath : InstanceBehaviour
{
    public Sprite sprite;
    public float stepSize;
    public Vector2[] points = new Vector2[] { Vector2.zero, Vector2.one };
    public List<GameObject> instanciatedSprites = new List<GameObject>();
    public IEnumerator ShowPath(Vector2 start, Vector2 end, float stepDistance, GameObject parent)
    {
        yield return null;
    }
}
