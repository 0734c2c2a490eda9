/*
 * Cell whose value is the most recently added influence that is still active, or the base when
 * none remain.
 */
using UniRx;

[System.Serializable]
public class LastValueSubstance<T> : SubstanceBase<T,T>
{
    public LastValueSubstance() :base(default(T)){}

    public LastValueSubstance(T t):base(t){}


    protected override T Result()
    {
        if(intrusions == null || intrusions.Count == 0)
        {
            return baseValue;
        }
        return intrusions[intrusions.Count-1].influence;
    }


    /// <summary>
    /// Value reads and writes the base, not the current result, and setting it goes through
    /// baseValue, which recomputes.
    /// </summary>
    public T Value
    {
        get
        {
            return baseValue;
        }
        set
        {
            baseValue = value;
        }
    }
}
