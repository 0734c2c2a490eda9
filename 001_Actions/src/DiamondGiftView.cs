/*
 * Holds the animator and count label used by a diamond gift display.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiamondGiftView : MonoBehaviour
{
    public Animator anim;
    public Text count;

}
