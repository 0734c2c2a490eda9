/*
 * Defines camera settings, a proxy that forwards effect commands to a pooled VisualEffectView's
 * animator, a dummy proxy whose methods do nothing, and the pooled view itself. The proxy's owner
 * must be set before SetTrigger, SetBool or SendTriggerDelayed, because they reach through it.
 * Delayed triggers go into the view's queuedTrigger and fire through Invoke on DelayedTrigger; the
 * view's Recycle cancels any that are pending.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CameraState
{
	public float			horizontalOffset;
	public float			verticalOffset;
	public float			zoom						= 8.6f;
	public bool				boss;
}

[Serializable]
public class EffectViewProxy : IEffectViewProxy
{
	public  VisualEffectView			owner;
	public OnceEmptyStream				die				= new OnceEmptyStream();
	string								id;
	Action								onRecycle;
	DictionaryAutoCreateIfNotExist
		<string, Cell<string>>			parameters		= new DictionaryAutoCreateIfNotExist<string, Cell<string>>();
	public EmptyStream					shake			= new EmptyStream();

	public EffectViewProxy(string _id)
	{
		id = _id;
	}

	public void SetTrigger(string value)
	{
		owner.animator.SetTrigger(value);
	}

	public void SetBool(string id, bool value)
	{
		owner.animator.SetBool(id, value);
	}

	public void SendTriggerDelayed(string value, float delay)
	{
		owner.queuedTrigger = value;
		// Invoke finds the method by name, so DelayedTrigger must keep that name. There is only
		// one queuedTrigger, so a second call before the first fires overwrites it, and both
		// invocations fire the newer value.
		owner.Invoke("DelayedTrigger", delay);
	}

	/// <summary>
	/// Runs the callback from SetOnRecycle, if one is set; Recycle, by contrast, only signals die.
	/// </summary>
	public void PreRecycle()
	{
		if (onRecycle != null)
			onRecycle();
	}

	public void Recycle()
	{
		die.Send();
	}

	public string GetId()
	{
		return id;
	}

	public Cell<string> GetParameter(string id)
	{
		return parameters[id];
	}

	public void Shake()
	{
		shake.Send();
	}

	public void SetOnRecycle(Action act)
	{
		onRecycle = act;
	}
}

[Serializable]
public class EffectViewDummy : IEffectViewProxy
{
	private DictionaryAutoCreateIfNotExist<string, Cell<string>> parameters = new DictionaryAutoCreateIfNotExist<string, Cell<string>>();

	public void SetTrigger(string value)
	{
	}

	public void SetBool(string id, bool value)
	{
	}

	public void Recycle()
	{
	}

	public string GetId()
	{
		return null;
	}

	public Cell<string> GetParameter(string id)
	{
		// GetParameter still returns a Cell here, while every other dummy call does nothing.
		return parameters[id];
	}

	public void Shake()
	{
	}

	public void SetOnRecycle(Action act)
	{
	}

	public void SendTriggerDelayed(string value, float delay)
	{
	}
}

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
            // Back particles sort at -30 and front particles at 0, so the front ones draw on top.
            particle.GetComponent<Renderer>().sortingOrder = -30;
        }

        foreach (var particle in frontParticles)
        {
            particle.GetComponent<Renderer>().sortingOrder = 0;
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
        // A destroyed Unity object compares equal to null, so this returns before base.Recycle
        // runs on one.
        if (this.gameObject == null)
        { 
            return;
        }
        
        base.Recycle();
        // Cancels a trigger still pending from SendTriggerDelayed, so a pooled view does not fire
        // it after reuse; the animator speed also goes back to 1.
        base.CancelInvoke("DelayedTrigger");
        this.isRecycleProcess = false;
        if (this.animator != null)
        {
            animator.speed = 1f;
        }
    }
}
