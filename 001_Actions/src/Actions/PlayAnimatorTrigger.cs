/*
 * Fires one Animator trigger as a blocking, sequential battle action with optional callbacks and
 * waits around it. onStarted runs first, then the pre-delay, the trigger and the post-delay, and
 * onCompleted runs last.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Actions
{
	public class PlayAnimatorTrigger : BattleAction
    {
	    private Animator anim;
	    private string trigger;
	    private float preDelay;
	    private float postDelay;
	    /// <summary>
	    /// Public, so the callbacks can be replaced after construction; null means no callback.
	    /// </summary>
	    public System.Action onCompleted;
	    public System.Action onStarted;

	    public PlayAnimatorTrigger(Animator _anim, string _trigger, float _preDelay = 0.0f, float _postDelay = 0.0f, System.Action _onStarted = null, System.Action _onCompleted = null)
	    {
		    anim = _anim;
		    trigger = _trigger;
		    preDelay = _preDelay;
		    postDelay = _postDelay;
		    onCompleted = _onCompleted;
		    onStarted = _onStarted;
	    }

	    public override bool sequential
	    {
		    get { return true; }
	    }

	    public override bool timeBlocking
	    {
		    get { return true; }
	    }

	    public override IEnumerator ApplyCoro(InstanceController gc)
		{
			if (onStarted != null)
				onStarted();

			// Delays at or below float.Epsilon, including the default 0, skip the wait entirely
			// instead of yielding a zero-length BattleWait.
			if (preDelay > float.Epsilon)
				yield return new BattleWait(preDelay);

			anim.SetTrigger(trigger);

			if (postDelay > float.Epsilon)
				yield return new BattleWait(postDelay);

			if (onCompleted != null)
				onCompleted();
		}
	}
}
