/*
 * Or-cell that keeps a name and adds an Affect(bool) needing no intruder, which wraps the
 * AffectUnsafe handle in a DisposableAction.
 */
using System;
using System.Linq;
using UniRx;

[System.Serializable]
public class OrSubstanceTrace : OrSubstance
{
    readonly string _name;
    
	public OrSubstanceTrace(string name)
	{
        _name = name;
	}

    public IDisposable Affect(bool influence)
    {
        var dispose = AffectUnsafe(influence);
        return new DisposableAction(()=>dispose.Dispose());
    }

	protected override bool Result()
	{
        // The value is true while any active influence is true, and false when there are none.
        var result = intrusions?.Any(processor => processor.influence) ?? false;

		return result;
	}
}
