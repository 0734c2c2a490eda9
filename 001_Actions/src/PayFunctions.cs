/*
 * Prices and rewards measured in one integer resource: each ResourcePack subclass picks the body
 * cell holding its balance, and the shared methods check, deduct or add count times a multiplier
 * there. PriceExtension runs the same calls against the body from Utils.GetPrimalBody.
 */
using System;
using MsgPack.Serialization;

public static class PriceExtension {
    public static bool PayGlobal(this IPrice price) {
        return price.Pay(Utils.GetPrimalBody());
    }
    
    public static bool AvailableGlobal(this IPrice price) {
        return price.Available(Utils.GetPrimalBody());
    }
    
    public static ICell<bool> AvailabilityGlobal(this IPrice price) {
        return price.Availability(Utils.GetPrimalBody());
    }
}

[Serializable]
public abstract class ResourcePack : IPrice, ITrophy
{
    [MessagePackMember(0)]
    public int count;
    
    public abstract Cell<int> Current(PrimalBody body);

    protected ResourcePack()
    {
        count = 0;
    }
    
    protected ResourcePack(int count)
    {
        this.count = count;
    }
    
    public bool CheckPay(PrimalBody body, int amount = 1) {
        var curr = Current(body);
        return curr.value >= count * amount;
    }
    
    /// <summary>
    /// Deducts only when the whole sum is covered, and otherwise returns false with the balance
    /// unchanged. With count 10 and amount 3, 30 is needed, so a balance of 40 becomes 10 and a
    /// balance of 25 fails.
    /// </summary>
    public bool Pay(PrimalBody body, int amount = 1)    {
        var curr = Current(body);
        if (curr.value < count * amount)
            return false;
        curr.value -= count * amount;
        return true;
    }
    
    public bool Available(PrimalBody body, int amount = 1)    {
        var curr = Current(body);
        return curr.value >= count * amount;
    }

    /// <summary>
    /// Mapped from the live balance cell, so the flag follows later balance changes.
    /// </summary>
    public ICell<bool> Availability(PrimalBody body, int needCount = 1) {
        return Current(body).Map(val => val >= count * needCount);
    }

    public virtual void Apply(PrimalBody body, int amount = 1)
    {
        Current(body).value += count * amount;
    }

    public int Count {
        get { return count; }
    }

    public virtual string iconName() {
        return "null";
    }
}
