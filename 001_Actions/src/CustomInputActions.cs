/*
 * Input actions that do nothing, or that run a supplied delegate when applied.
 */
using System;
using UnityEngine;

public class VoidInputAction : InputAction
{
    public VoidInputAction()
    {
    }
}

public class CustomInputAction : InputAction
{
    Action act_;
    public CustomInputAction(Action act)
    {
        act_ = act;
    }

    public override void Apply(InstanceController ic)
    {
        act_();
    }
}
