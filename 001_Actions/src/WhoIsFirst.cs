/*
 * Composite process that ends when any of its processes finishes and reports that process's
 * zero-based position to a callback once.
 */
using System;
using System.Collections.Generic;

public class WhoIsFirst : MetaProcessBase
{
    Action<int> callResult;

    IEnumerable<IProcess> processes;
    public WhoIsFirst(Action<int> result, params IProcess[] inProcesses)
    {
        callResult = result;
        processes = inProcesses;
        children.AddRange(processes);
    }
    
    public override bool finished
    {
        get
        {
            // The callback runs inside the finished getter, on the first read that finds a
            // finished process. When several have finished, the earliest listed wins.
            foreach(var p in processes)
            {
                if (p.finished)
                {
                    SetFinished(p);
                    return true;
                }
            }
            return false;
        }
    }

    void SetFinished(IProcess result)
    {
        if (callResult == null)
            return;
        var count = 0;
        foreach(var p in processes)
        {
            if (object.ReferenceEquals(result,p))
            {
                callResult(count);
            }
            ++count;
        }

        // Clearing callResult makes later reads of finished skip the callback while still
        // returning true.
        callResult = null;
    }
}
