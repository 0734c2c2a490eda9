/*
 * Cell whose value is a new list of all current influences in the order they were added, or an
 * empty list when there are none.
 */
using System.Linq;
using System.Collections.Generic;

[System.Serializable]
public class ArraySubstance<T> : SubstanceBase<IEnumerable<T>, T>
{
    public ArraySubstance():base(new List<T>())
    {
    }

    protected override IEnumerable<T> Result()
    {
        List<T> result = new List<T>();
        if (intrusions != null)
            result.AddRange(intrusions.Select(i=>i.influence));
        return result;
    }

}
