/*
 * Pooled view pairing an icon image with a text label.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextIconPair : InstantiatableInPool
{
    public Image Icon;
    public Text Text;
}
