/*
 * Int cell holding the smallest active influence, or the constructor's default when there are
 * none. For example, influences 5, 2 and 9 give 2.
 */
using System.Linq;
using UniRx;

//will return minimum value from intrusions or defaultValue
[System.Serializable]
public class MinValueSubstance : SubstanceBase<int,int>
{
    readonly int _defaultValue;
    public MinValueSubstance(int defaultValue):base(defaultValue)
    {
        _defaultValue = defaultValue;
    }

    protected override int Result()
    {
        // The empty case returns the stored default rather than localBase, so setting baseValue
        // does not change it.
        if(intrusions == null || intrusions.Count==0) return _defaultValue;

        var val = intrusions.First().influence;
        foreach(var intr in intrusions)
        {
            var v = intr.influence;
            if(v<val) val = v;
        }

        return val;
    }

}
