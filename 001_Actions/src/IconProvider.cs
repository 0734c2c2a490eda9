/*
 * Keeps a static reference to the instance that woke last and a private helper that picks a sprite
 * from a list by name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class IconProvider : MonoBehaviour
{
    public static IconProvider instance;
    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The match ignores surrounding whitespace and case, so " boss " matches "BOSS". With no
    /// match, the first non-null sprite is returned; the result is null only for null arguments or
    /// when no sprite is non-null.
    /// </summary>
    private static Sprite Filter(string name, IEnumerable<Sprite> sprites)
    {
        if (sprites == null || name == null) return null;
        string checkName = name.Trim().ToUpper();
        Sprite[] withoutNull = sprites.Where(sprite => sprite != null).Distinct().ToArray();

        foreach (Sprite sprite in withoutNull)
        {
            if (sprite != null && sprite.name.Trim().ToUpper() == checkName)
                return sprite;
        }
        if (withoutNull.Length > 0)
            return withoutNull[0];
        return null;
    }
}
