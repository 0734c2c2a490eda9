/*
 * Base class for every queued battle action. Its virtual flags default to false and tell the
 * scheduling code how to treat an action: whether it blocks time or ticks, must run sequentially,
 * is ignored by the server, or hides hands. The work itself goes in Prepare, Apply or the
 * ApplyCoro coroutine, all of which do nothing by default. InstantAction and InputAction are
 * marker bases; only InputAction changes a default, reporting true from IsInputAction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

public class BattleAction
{
    [JsonIgnore]
    public virtual bool serverIgnore
    {
        get
        {
            return false;
        }
    }

    [JsonIgnore]
    public bool interrupted
    {
        get;
        private set;
    }

	public virtual bool Forbidden(InstanceController ic)
	{
		return false;
	}

    [JsonIgnore]
    public virtual bool hideHands
    {
        get
        {
            return false;
        }
    }

    [JsonIgnore]
    public virtual bool beforeBattle
    {
        get
        {
            return false;
        }
    }

    [JsonIgnore]
    public virtual bool waitUntilOthersAreDone
    {
        get
        {
            return false;
        }
    }
    
    [JsonIgnore]
    public virtual bool suspendBlindOnes
    {
        get
        {
            return false;
        }
    }
    [JsonIgnore]
    public virtual bool sequential
    {
        get
        {
            return false;
        }
    }
    [JsonIgnore]
    public virtual bool timeBlocking
    {
        get
        {
            return false;
        }
    }

    public virtual bool tickBlocking
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// A tick is counted for tick-blocking actions and for the MobAbility and ActivateAbility
    /// actions, whatever their flags.
    /// </summary>
    public bool NeedIncreaseTick()
    {
        return tickBlocking || this is Actions.MobAbility || this is Actions.ActivateAbility;
    }

    public virtual void Prepare (InstanceController ic){}
    public virtual void Apply (InstanceController ic){}
    public virtual IEnumerator ApplyCoro(InstanceController ic)
    {
        yield break;
    }

    /// <summary>
    /// The flag can only be set, never cleared.
    /// </summary>
    public void Interrupt()
    {
        interrupted = true;
    }

    public virtual bool IsInputAction()
    {
        return false;
    }

    /// <summary>
    /// Defaults to true; subclasses override it to opt out.
    /// </summary>
    public virtual bool IsMobAbility()
    {
        return true;
    }
}

public abstract class InstantAction : BattleAction
{
    protected InstantAction() 
    {
    }
}

public abstract class InputAction : BattleAction
{
    protected InputAction() { }

    public override bool IsInputAction()
    {
        return true;
    }
}
