using System.Collections.Generic;
using UnityEngine;

public class VisualEffectView : InstantiatableInPool
{
    public string id;
    public List<ParticleSystem> frontParticles = new List<ParticleSystem>();
    public List<ParticleSystem> backParticles = new List<ParticleSystem>();
    public string queuedTrigger = string.Empty;
    public Unit monster;
    public Animator animator;
    public EffectViewProxy EffectViewProxy;
    public bool isRecycleProcess;
    
    public virtual void Awake()
    {
        foreach (var particle in backParticles)
        {
            // Back particles sort at 0 and front particles at -30.
            particle.GetComponent<Renderer>().sortingOrder = 0;
        }

        foreach (var particle in frontParticles)
        {
            particle.GetComponent<Renderer>().sortingOrder = -30;
        }
    }

    protected void DelayedTrigger()
    {
        animator.SetTrigger(queuedTrigger);
    }

    public virtual System.IDisposable Init()
    {
        return UniRx.Disposable.Empty;
    }

    public override void Recycle ()
    {
        // Guards against recycling an object whose GameObject is already destroyed.
        if (this.gameObject == null)
        { 
            return;
        }
        
        base.Recycle();
        // Cancels a pending DelayedTrigger so a pooled instance does not fire a stale trigger
        // after reuse.
        base.CancelInvoke("DelayedTrigger");
        this.isRecycleProcess = false;
        if (this.animator != null)
        {
            // Animator speed is reset so a reused effect does not keep a slowed or frozen speed.
            animator.speed = 1f;
        }
    }
}
