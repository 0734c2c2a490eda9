/*
 * Base view for whatever stands in a battle slot: its virtual hooks do nothing by default, except
 * that death hides the object. SendDelayed stores a trigger and sends it after a delay.
 * SlotItemView fires Appear and Hit on its animator and takes its sprite's material on spawn.
 */
using DG.Tweening;
using UnityEngine;


public class SlotContentView : MonoBehaviour
{
    private string triggerToActivate = string.Empty;
    public bool isMirrored;
    public Material material;

    public virtual void Attack() { }
    public virtual void SetAnimationSpeed(float speed) { }
    public virtual void Spawn(MonsterInformation info) { }
    public virtual void Hit(BearStrikeAnimationType direction) { }
    public virtual void DeathAnimation() {  gameObject.SetActive(false); }
    public virtual void SendTrigger(string trigger) { }
    public virtual void ResetTrigger(string trigger) { }

    void _SendDelayedInnder()
    {
        SendTrigger(triggerToActivate);
    }
    /// <summary>
    /// The trigger is held in a single field, so if two calls are made before the first delay runs
    /// out, both invocations send the later trigger.
    /// </summary>
    public virtual void SendDelayed(string trigger, float delay = 0.5f) { triggerToActivate = trigger; Invoke("_SendDelayedInnder", delay); }
    public virtual void ResetSpeedAnimation() { SetAnimationSpeed(1f); }
    public virtual Animator GetAnimator() { return null; }
    public virtual void ForceTrigger(string trigger){}

}

public class SlotItemView : SlotContentView
{
    public Animator animator;
    public SpriteRenderer sprite;

    public override void Spawn(MonsterInformation info)
    {
        if(sprite != null)
            this.material = sprite.material;

        animator.SetTrigger("Appear");

    }

    public override void Hit(BearStrikeAnimationType direction)
    {
        animator.SetTrigger("Hit");
    }
}
