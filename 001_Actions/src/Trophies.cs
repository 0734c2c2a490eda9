/*
 * ResourceCoutable repeats ResourcePack's pay, check and add logic over a cell chosen by the
 * subclass, with no serializer member tags; TrophyList applies a whole list of trophies as one.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;
using MsgPack.Serialization;


[System.Serializable]
public abstract class ResourceCoutable : IPrice, ITrophy{
    public int count;
    
    public abstract Cell<int> Current(PrimalBody body);
    protected ResourceCoutable(int count){
        this.count = count;
    }

    public bool Pay(PrimalBody body, int amount = 1){
        var curr = Current(body);
        if (curr.value < count * amount)
            return false;
        curr.value -= count * amount;
        return true;
    }

    public bool Available(PrimalBody body, int amount = 1){
        var curr = Current(body);
        return curr.value >= count * amount;
    }

    public ICell<bool> Availability(PrimalBody body, int amount = 1){
        return Current(body).Map(val => val >= count * amount);
    }

    public void Apply(PrimalBody body, int amount = 1){
        Current(body).value += count * amount;
    }

    public int Count{
        get{ return count; }
    }

    public virtual string iconName(){
        return "null";
    }
}


public class TrophyList : List<ITrophy>, ITrophy{
    public TrophyList()
    {
    }

    /// <summary>
    /// The amount argument is ignored, and each element is applied once with its own default
    /// amount. For example, Gold(5) and an Acorn of 3 add 5 gold and 3 acorns.
    /// </summary>
    public void Apply(PrimalBody body, int amount = 0)
    {
        foreach (var el in this)
            el.Apply(body);
    }
}
