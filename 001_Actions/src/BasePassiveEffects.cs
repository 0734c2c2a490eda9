/*
 * AbilityPower maps a level l to baseValue + (l − 1) × increasePerLevel, so base 5 with step 1
 * gives 7 at level 3 and baseValue itself at level 1. AbilityBuff stats print as percentages.
 */
using MsgPack.Serialization;
using System;

[Serializable]
public class AbilityPower : AbilityStat
{
    public float increasePerLevel = 1;

    public override string name { get { return "Effective LVL"; } }
    public override Func<float, float> scaling { get { return l => baseValue - increasePerLevel + l * increasePerLevel; } }
}

[Serializable]
public abstract class AbilityBuff : AbilityStat
{
    public AbilityBuff(float values) : base(values) { }

    public override string ToString()
    {
        // A value of 0.125 prints as "12.5%".
        return value.ToString("0.0%");
    }

    Cell<int> level = new Cell<int>(0);
}

public class DamageIncrease : AbilityBuff
{
    public DamageIncrease() : base(0) { }
    public DamageIncrease(float values) : base(values) { }
}
