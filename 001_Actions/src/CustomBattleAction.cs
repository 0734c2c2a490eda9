/*
 * Adapters that turn arbitrary code into battle actions. CustomBattleAction runs a supplied
 * enumerator through an ActionProcess when the action is applied. The blind variant also suspends
 * blind actions and is skipped by the server. CustomInstantAction runs a plain delegate
 * synchronously in Apply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CustomBattleAction : BattleAction
{
    public IEnumerator proc;
    public CustomBattleAction(IEnumerator process)
    {
        proc = process;
    }

    public override IEnumerator ApplyCoro(InstanceController ic)
    {
        // The wrapped enumerator is handed to an ActionProcess together with the controller rather
        // than yielded directly.
        yield return new ActionProcess(proc, ic);
    }
}

public class CustomBattleActionBlind : CustomBattleAction
{
    public CustomBattleActionBlind(IEnumerator process) :base(process)
    {

    }
    public override bool suspendBlindOnes
    {
        get
        {
            return true;
        }
    }
    public override bool serverIgnore
    {
        get
        {
            return true;
        }
    }
}

public class CustomInstantAction : InstantAction
{
    Action act_;
    public CustomInstantAction(Action act)
    {
        act_ = act;
    }

    public override void Apply(InstanceController ic)
    {
        act_();
    }
}
