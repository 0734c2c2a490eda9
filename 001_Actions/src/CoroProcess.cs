/*
 * Runs an IEnumerator as a process. Each yielded IProcess is ticked until it finishes, then
 * disposed, and only then does the iterator advance. The first MoveNext runs in the constructor,
 * so code before the first yield executes immediately. When an owner is given and stops being
 * alive, the process finishes without advancing again.
 */
using System.Collections;
using UnityEngine;

public class CoroProcess : IProcess
{
    IEnumerator generator;

    public bool finished { get; set; }

    IProcess current;

    ILivingState owner;

    public CoroProcess(IEnumerator iterator, ILivingState inOwner = null)
    {
        if(inOwner != null && !inOwner.isAlive)
        {
            Logger.Say("Coro process with not alive parent");
        }
        owner = inOwner;

        generator = iterator;

        finished = !generator.MoveNext();

        if (!finished)
        {
            current = generator.Current as IProcess;
        }
    }

    public void Tick(double dt)
    {
        if (finished) return;
        
        if(owner != null && !owner.isAlive)
        {
            finished = true;
            return;
        }

        if (current != null && current.finished)
        {
            current.Dispose();
            current = null;
        }
        if (current == null)
        {
            finished = !generator.MoveNext();
            if (finished) return;

            var val = generator.Current;
            // A null yield leaves current empty, so the next tick advances the iterator, which
            // amounts to a one-tick pause.
            if (val != null)
            {
                current = val as IProcess;
                if (current == null)
                {
                    // A value that is not an IProcess is logged and then treated like a null
                    // yield.
                    Logger.Say("Something different than ICoro was yielded");
                    return;
                }
            }
        }

        // A process fetched in this call also gets its first tick in this call.
        if (current != null)
            current.Tick(dt);
    }

    public void Dispose()
    {
        if (current != null)
            current.Dispose();
    }
}
