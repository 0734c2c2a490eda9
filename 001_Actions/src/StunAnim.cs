/*
 * Keeps each child star sprite upright every frame, sorting it behind at -100 when it is further
 * in z than this object and in front at 100 otherwise. The stars are gathered once in Start.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StunAnim : MonoBehaviour
{
     List<Transform> stars;
    // Use this for initialization
    void Start()
    {
        stars = GetComponentsInChildren<SpriteRenderer>().Select(val => val.GetComponent<Transform>()).ToList();
    }

    // Update is called once per frame
    void Update()
    {
        foreach (var star in stars)
        {
            star.rotation = Quaternion.identity;
            var forward = (star.position - transform.position).z > 0;
            star.GetComponent<SpriteRenderer>().sortingOrder = forward ? -100 : 100;
        }
    }
}
