/*
 * Timed wait processes. BattleWait counts its time down by each tick's delta and can be ended
 * early with Finish. BattleWaitSkippable also ends, and calls an optional callback, when the given
 * stream fires.
 */
using UnityEngine;
using UniRx;
using System;

public class BattleWait : IProcess
{
    protected double time;
    public BattleWait(double timeToWait)
    {
        time = timeToWait;
    }

    /// <summary>
    /// The wait ends once the remaining time is at or below double.Epsilon, so 3 seconds at 1
    /// second per tick ends on the third tick.
    /// </summary>
    public bool finished => time <= double.Epsilon;

    public virtual void Tick(double dt)
    {
        time -= dt;
    }

    public void Dispose()
    {
    }

    public void Finish()
    {
        time = 0;
    }
}

public class BattleWaitSkippable : IProcess
{
    public double time;
    protected IDisposable connection;

    public BattleWaitSkippable(double timeToWait, IEmptyStream streamToSkip, Action ifSkipped = null)
    {
        time = timeToWait;

        connection = StreamAPI.FirstOnly(streamToSkip).Listen(()=>{ time = 0; if(ifSkipped != null) ifSkipped();});
    }

    public bool finished => time <= 0;

    public void Tick(double dt)
    {
        time -= dt;
    }

    public void Dispose()
    {
        // Dispose drops the skip subscription, so a later signal no longer zeroes time or calls
        // ifSkipped.
        connection.Dispose();
    }
}
