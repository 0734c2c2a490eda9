/*
 * First-come lock for coroutine-style processes. Each Lock call queues a LockProc, and the head of
 * the queue holds the lock. A caller that is alone in the queue gets null. Any other caller gets a
 * process that finishes when its entry reaches the head, so a coroutine can yield it to wait its
 * turn. Releasing an entry removes it and marks the new head unlocked, or clears the shared locked
 * cell when the queue is empty.
 */
using System.Linq;
using UniRx;
using System;
using System.Collections.Generic;

public class CoroMutex : IProcess
{
    public Cell<bool> locked = new BoolCell();

    List<LockProc> locks = new List<LockProc>();


    /// <summary>
    /// This is called when a LockProc that is still waiting is disposed, and it does the same
    /// handoff as the release handle from Lock(out).
    /// </summary>
    void RemoveLock(LockProc proc)
    {
        Logger.Say("unlock on dispose");
        locks.Remove(proc);
        if (locks.Count > 0)
            locks.First().locked = false;
        else
            locked.value = false;
    }

    public IProcess Lock(out IDisposable unlock)
    {
        var p = new LockProc();
        p.parent = this;
        locks.Add(p);
        // The handle removes this entry wherever it sits in the queue, then hands the lock to the
        // current head.
        unlock = Disposable.Create(() =>
        {
            locks.Remove(p);
            if (locks.Count > 0)
                locks.First().locked = false;
            else
                locked.value = false;
        });

        
        locked.value = true;
        // A count of 1 means this caller holds the lock now, and returning null tells it there is
        // nothing to wait for.
        return locks.Count == 1 ? null : p;
    }

    public IProcess Lock(IConnectionCollector collector)
    {
        IDisposable d;
        var ans = Lock(out d);
        collector.Collect(d);
        return ans;
    }

    /// <summary>
    /// Locks made here have no parent, so disposing them does not release them; release them with UnlockCurrent
    /// instead.
    /// </summary>
    public IProcess Lock()
    {
        var p = new LockProc();
        locks.Add(p);
        locked.value = true;
        return locks.Count == 1 ? null : p;
    }

    public IDisposable UnlockAsDisposable()
    {
        return Disposable.Create(() => {
            UnlockCurrent();
        });
    }

    /// <summary>
    /// This releases whatever entry is at the head, whoever calls it, and with an empty queue it
    /// only clears locked.
    /// </summary>
    public void UnlockCurrent()
    {
        if (locks.Count == 0)
        {
            Logger.Say("no locks");
            locked.value = false;
            return;
        }
        locks.RemoveAt(0);
        if (locks.Count > 0)
            locks.First().locked = false;
        else
            locked.value = false;
    }


    public bool finished => !locked.value;

    public void Tick(double dt)
    {
    }

    public void Dispose()
    {
    }

    /// <summary>
    /// Every entry is marked unlocked before the queue is cleared, so each coroutine waiting on one
    /// sees it as finished.
    /// </summary>
    public void Clear()
    {
        foreach (var l in locks)
        {
            l.locked = false;
        }
        locks.Clear();
        locked.value = false;
    }

    class LockProc : IProcess
    {
        public CoroMutex parent;
        public bool locked = true;

        public bool finished => !locked;

        public void Tick(double dt)
        {
        }

        public void Dispose()
        {
            // CoroProcess disposes a yielded process once it finishes, which for a LockProc means
            // it has reached the head. This check keeps that dispose from removing the entry that
            // now holds the lock.
            if (locked)
                parent?.RemoveLock(this);
        }
    }
}
