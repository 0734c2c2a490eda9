/*
 * Holds one pet intro icon and animator; ResetTriggers clears its appear, apply and hide triggers.
 */
using UnityEngine;

public class PetIntroView : MonoBehaviour
{
    public SpriteRenderer icon;
    public Animator animator;
    public GameObject effectNode;

    public void ResetTriggers ()
    {
        animator.ResetTrigger("appear");
        animator.ResetTrigger("apply");
        animator.ResetTrigger("hide");
    }
}
