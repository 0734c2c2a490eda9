/*
 * A pooled grenade effect: Throw starts the throw animation, and Explode shows the explosion, then
 * recycles it after animationLenght seconds.
 */
using UnityEngine;

public class GrenadeFx : InstantiatableInPool
{
    public float animationLenght = 0.5f;
    public Animator grenade;
    public GameObject explosion;

    public void Throw()
    {
        grenade.SetTrigger("throw");
    }

    public void Explode()
    {
        explosion.SetActive(true);
        Invoke("Recycle", animationLenght);
    }
}
