/*
 * A pooled slash effect that returns itself to the pool animationLenght seconds after each enable.
 */
using UnityEngine;

public class SlashFX : InstantiatableInPool
{
    public float animationLenght = 0.1f;

    public static string prefabName
    {
        get
        {
            return "SlashFX";
        }
    }

    private void OnEnable()
    {
        Invoke("Recycle", animationLenght);
    }
}
