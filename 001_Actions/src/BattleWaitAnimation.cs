/*
 * Process that waits for layer 0 of the animator to enter the given state, then for that state's
 * length. Until the state is seen, each tick counts down from a starting value of one second, so
 * the wait can end before the state ever appears.
 */
using UnityEngine;


public class BattleWaitAnimation : IProcess
{
    readonly Animator _animator;
    int hash;

    bool waitAnimation = true;

    protected double time = 1f;

    public BattleWaitAnimation(Animator animator, string stateId)
    {
        _animator = animator;
        hash = Animator.StringToHash(stateId);
    }
    
    public BattleWaitAnimation(Animator animator, int stateHash)
    {
        _animator = animator;
        hash = stateHash;
    }

    public bool finished => time <= 0;

	public void Tick(double dt)
    {
        if (waitAnimation)
        {
            AnimatorStateInfo s = _animator.GetCurrentAnimatorStateInfo(0);
            if (s.nameHash == hash)
            {
                // On the first tick the state is current, the countdown restarts from the clip
                // length and that tick does not subtract dt.
                time = s.length;
                waitAnimation = false;
                return;
            }
        }

        time -= dt;
	}

    public void Dispose()
    {
    }



}
