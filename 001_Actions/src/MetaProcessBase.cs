/*
 * Composite process that ticks and disposes all its children together and, by default, finishes
 * when every child has. It offers Add and IEnumerable so children can be listed in a collection
 * initializer.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class MetaProcessBase : IProcess, IEnumerable
{
    protected List<IProcess> children = new List<IProcess>();

    public MetaProcessBase()
    {
        children = new List<IProcess>(2);
    }

    public MetaProcessBase(IEnumerable<IProcess> coroutines)
    {
        children = coroutines.ToList();
    }

    public void Add(IProcess proc)
    {
        children.Add(proc);
    }


    public virtual bool finished
    {
        get
        {
            // All returns true for an empty list, so a composite with no children is finished at
            // once.
            return children.All(c => c.finished);
        }
    }

    public virtual void Tick(double dt)
    {
        // Children that have already finished are still ticked for as long as the composite is
        // ticked.
        children.ForEach(c => c.Tick(dt));
    }

    public virtual void Dispose()
    {
        children.ForEach(c => c.Dispose());
    }

    public IEnumerator GetEnumerator()
    {
        return children.GetEnumerator();
    }
}
