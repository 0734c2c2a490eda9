/*
 * Boolean cell that is true only while every influence is true, and stays true when there are no
 * influences.
 */
using System.Linq;

[System.Serializable]
public class AndSubstance : SubstanceBase<bool,bool>
{
    public AndSubstance():base(true) { }

    protected override bool Result()
    {
        return intrusions == null || intrusions.All(processor => processor.influence);
    }
}
