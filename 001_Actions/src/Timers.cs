/*
 * Timers driven by an injected delta stream rather than per-frame Tick calls. The base holds
 * target, time, ongoing and timeout. Restart sets ongoing and calls the subclass StartInner, which
 * wires time to accumulate the deltas. Once ongoing turns false, time is detached from its input.
 * Spread rewires a timer that was running. ForwardTimer counts from 0 up to target and
 * BackwardsTimer counts down from target to 0, and both send timeout at the end; CooldownTimer
 * counts down without sending timeout.
 */
using System;
using UniRx;
using UnityEngine;

public abstract class BioTimerBase : Organism<IOrganism, InstanceController>, IProcess
{
    public IStream<float> dt;

    public Cell<float> target = new Cell<float>(1f);
    public Cell<float> time = new Cell<float>();
    public EmptyStream timeout = new EmptyStream();
    public Cell<bool> ongoing = new Cell<bool>();

    public BioTimerBase(IStream<float> inDt)
    {
        dt = inDt;
    }

    protected abstract void StartInner();

    public override void ToSleep()
    {
        base.ToSleep();
        ongoing.value = false;
        time.value = 0f;
    }

    public ICell<float> progress
    {
        get
        {
            // A new merged cell is built on each read. It gives 0 for a zero target; time 3 with
            // target 4 gives 0.75. For down-counting timers it falls from 1 to 0.
            return CellReactiveApi.Merge(time, target, (t, tt) => tt == 0f ? 0f : t / tt);
        }
    }

    public bool finished
    {
        get
        {
            return !ongoing.value;
        }
    }

    public void Stop()
    {
        ongoing.value = false;
    }

    public void Restart()
    {
        // A zero target leaves the timer idle.
        if (target.value == 0f)
            return;

        ongoing.value = true;
        StartInner();
    }

    public override void WakeUp()
    {
        base.WakeUp();
        ongoing.Bind(val =>
        {
            // Whenever ongoing becomes false, time stops following the delta stream and keeps its
            // last value until ToSleep or a restart.
            if (!val)
                time.ResetInputStream();
        });
    }

    public override void Spread()
    {
        base.Spread();
        // Resumes accumulation for a timer that was running.
        if (ongoing.value)
            StartInner();
    }

    public void Tick(double dt)
    {
    }

    public void Dispose()
    {
    }
}

public class ForwardTimer : BioTimerBase
{
    [NonSerialized]
    IDisposable timeoutConnection;

    public ForwardTimer(IStream<float> dt, float seconds = 1f, bool fireoff = false) : base(dt)
    {
        target.value = seconds;
        ongoing.value = fireoff;

        if (fireoff)
            StartInner();
    }

    protected override void StartInner()
    {
        time.SetInputCell(dt.Accumulate(0f, (t, deltaT) => t + deltaT));
        if (timeoutConnection != null)
            timeoutConnection.Dispose();
        // The old watcher is disposed so only one is active. When time reaches target, timeout is
        // sent and ongoing is set false.
        timeoutConnection = time.Map(val => val < target.value).Bind(val =>
        {
            if (!val)
                timeout.Send();
            ongoing.value = val;

        });
    }

    public void Add(float timeToAdd)
    {
        // A running timer adds to its elapsed time, and an idle one starts from timeToAdd. The
        // result is clamped to target: target 5, time 2, add 4 gives 5. A non-positive result
        // stops and zeroes the timer.
        float value = ongoing.value ? time.value + timeToAdd : timeToAdd;
        if (value > target.value)
            value = target.value;

        if (value <= 0)
        {
            time.value = 0;
            ongoing.value = false;
            return;
        }
        time.SetInputCell(dt.Accumulate(value, (t, deltaT) => t + deltaT));
        ongoing.SetInputCell(time.Map(val => val <= target.value));
    }


}

public class BackwardsTimer : BioTimerBase
{
    [NonSerialized]
    IDisposable timeoutConnection;

    public BackwardsTimer(IStream<float> dt, float seconds = 1f, bool fireoff = false) : base(dt)
    {
        target.value = seconds;
        ongoing.value = fireoff;

        if (fireoff)
            StartInner();
    }

    protected override void StartInner()
    {
        // Counts down from target, so time shows the remaining time.
        time.SetInputCell(dt.Accumulate(target.value, (t, deltaT) => t - deltaT));
        if (timeoutConnection != null)
            timeoutConnection.Dispose();
        timeoutConnection = time.Map(val => val > 0).Bind(val =>
        {
            if (!val)
                timeout.Send();
            ongoing.value = val;
        });
    }

    public void Add(float timeToAdd)
    {
        // No clamp here: 3 seconds left plus 2 gives 5, even above target.
        float value = ongoing.value ? time.value + timeToAdd : timeToAdd;
        if (value <= 0)
        {
            time.value = 0;
            ongoing.value = false;
            return;
        }
        if (!ongoing.value)
            ongoing.value = true;
        time.SetInputCell(dt.Accumulate(value, (t, deltaT) => t - deltaT));
        ongoing.SetInputCell(time.Map(val => val > 0));
    }
}

public class CooldownTimer : BioTimerBase
{
    public CooldownTimer(IStream<float> dt, float seconds = 0f, bool fireoff = false) : base(dt)
    {
        target.value = seconds;
        ongoing.value = fireoff;
    }

    protected override void StartInner()
    {
        // Counts down from target and stays ongoing while time is positive; no timeout is sent.
        time.SetInputCell(dt.Accumulate(target.value, (t, deltaT) => t - deltaT));
        ongoing.SetInputCell(time.Map(val => val > 0));
    }

    public void Add(float timeToAdd)
    {
        // Clamped to target: with target 10, time 8 and 5 added, time becomes 10.
        float value = Mathf.Min(ongoing.value ? time.value + timeToAdd : timeToAdd,target.value);
        time.value = value;
        if (!ongoing.value)
            ongoing.value = true;
        time.SetInputCell(dt.Accumulate(value, (t, deltaT) => t - deltaT));
        ongoing.SetInputCell(time.Map(val => val > 0));
    }
}
