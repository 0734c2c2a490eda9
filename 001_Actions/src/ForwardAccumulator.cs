/*
 * Time accumulators that turn a stream of deltas into a progress fraction. While running and not
 * frozen, each delta adds delta/target to current; reaching 1 fires filled and, unless
 * doNotResetOnFilled is set, stops and zeroes it. Deltas count only after Restart, since pushes
 * are ignored while ongoing is false. The subclasses show progress reversed, wrap around, or
 * bounce between 0 and 1.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;
using MsgPack.Serialization;
using Newtonsoft.Json;
using System.Linq;

[Serializable]
public class ForwardAccumulator : IDisposable, IAccumulator {
    [NonSerialized]
    IDisposable connection;

    [NonSerialized]
    IDisposable targetConnection;
    
    public DoubleCell current = new DoubleCell();

    /// <summary>
    /// While this reads true, pushed deltas are ignored without stopping the timer.
    /// </summary>
    [JsonIgnore]
    public OrSubstance freezeTimer = new OrSubstance();

    [JsonIgnore]
    EmptyStream _filled = new EmptyStream();
    protected Cell<bool> ongoing = new BoolCell();
    protected EmptyStream _stopped = new EmptyStream();

    /// <summary>
    /// Duration in the same units as pushed deltas; current stores a fraction of it, not elapsed
    /// time.
    /// </summary>
    float target_;
    public bool doNotResetOnFilled = false;

    public ForwardAccumulator() {}

    public ForwardAccumulator(float target) {
        this.target = target;
    }
    
    public ForwardAccumulator(IStream<float> dt) {
        SetPushStream(dt);
    }
    
    public ForwardAccumulator(IStream<float> dt, float target) {
        this.target = target;
        SetPushStream(dt);
    }
    
    public ForwardAccumulator(IStream<float> dt, ICell<float> target) : this(dt, target.value) {
        targetCell = target;
    }

    [JsonIgnore]
    public virtual ICell<double> progress {
        get {
            return current;
        }
    }
    
    [JsonIgnore]
    public virtual ICell<double> revertedProgress {
        get {
            return current.Select(v => 1 - v);
        }
    }
    [JsonIgnore]
    public ICell<double> absoluteProgress {
        get {
            return progress.Select(val => val * target);
        }
    }

    [JsonIgnore]
    public ICell<double> revertedAbsoluteProgress {
        get {
            return progress.Select(val => target - val * target);
        }
    }

    [JsonIgnore]
    public double absoluteValueLeftToFill {
        get {
            return (1 - progress.value) * target;
        }
    }
    
    [JsonIgnore]
    public IEmptyStream filled { get { return _filled; } }

    [JsonIgnore]
    public virtual bool full {
        get { return current.value >= 1; }
    }
    
    [JsonIgnore]
    public ICell<bool> active { get { return ongoing; } }
    
    [JsonIgnore]
    public IEmptyStream stopped { get { return _stopped; } }

    [JsonIgnore]
    public virtual bool inverted {
        get { return false; }
    }

    /// <summary>
    /// Setting a fixed duration drops any subscription to a target cell, so later cell updates no
    /// longer apply.
    /// </summary>
    public float target {
        get { return target_; }
        set {
            if (targetConnection != null)
                targetConnection.Dispose();
            targetConnection = null;
            target_ = value;
        }
    }
    public ICell<float> targetCell {
        set {
            target = value.value;
            // Writes target_ directly, because going through target would dispose this very
            // subscription. Since current is a fraction, changing the target mid-run rescales the
            // time left: half done at 10 leaves 5, but at 20 it leaves 10.
            targetConnection = value.ListenUpdates(val => target_ = val);
        }
    }

    public void SetPushStream(IStream<float> dt) {
        if (connection != null)
            connection.Dispose();
        connection = dt.Listen(Push);
    }

    public virtual void Push(float val) {
        // A negative target counts as filled at once, even when not running, unless
        // doNotResetOnFilled is set.
        if (target < 0 && !doNotResetOnFilled) {
            current.value = 1f;
            _filled.Send();
            Stop();
            return;
        }
        if (ongoing.value && !freezeTimer.value) {
            current.value += val / target;
            if (current.value >= 1) {
                _filled.Send();
                if (!doNotResetOnFilled)
                    Stop();
            }
        }
    }

    public virtual void Restart() {
        ongoing.value = true;
        current.value = 0;
        Push(0);
    }
    
    /// <summary>
    /// startTime is in absolute units: with target 5 and startTime 5, current becomes 1, so the
    /// following Push(0) fires filled at once.
    /// </summary>
    public void Restart(float startTime) {
        ongoing.value = true;
        current.value = startTime / target;
        Push(0);
    }
    
    public virtual void Stop() {
        ongoing.value = false;
        current.value = 0;
        _stopped.Send();
    }

    /// <summary>
    /// Does not fire filled itself; if running, the next push sees current at or above 1 and fires
    /// it then.
    /// </summary>
    public void ForceComplete() {
        current.value = 1;
    }

    public void Delay(float value) {
        if (ongoing.value)
            current.value -= value / target;
    }

    public void Dispose() {
        if (connection != null)
            connection.Dispose();
        connection = null;
        if (targetConnection != null)
            targetConnection.Dispose();
        targetConnection = null;
    }
}

/// <summary>
/// Accumulates the same way but reports progress as 1 - current, so progress counts down from 1 to
/// 0; Stop parks current at 1, which shows progress 0.
/// </summary>
public class BackwardAccumulator : ForwardAccumulator {
    public BackwardAccumulator(IStream<float> dt, ICell<float> target) : base(dt, target) {
    }
    
    public BackwardAccumulator(IStream<float> dt, float target) : base(dt, target)
    {
    }
    
    public override ICell<double> revertedProgress {
        get {
            return current;
        }
    }
    
    public override ICell<double> progress {
        get {
            return current.Select(v => 1 - v);
        }
    }

    public override void Stop() {
        ongoing.value = false;
        current.value = 1;
        _stopped.Send();
    }

    public override bool inverted {
        get { return true; }
    }
}


public class RepeatingAccumulator : ForwardAccumulator
{
    /// <summary>
    /// Wraps to 0 at 1 without firing filled and drops the overflow: with target 2, current 0.9 and
    /// a push of 0.4 gives 1.1, then resets to 0.
    /// </summary>
    public override void Push(float val)
    {
        if (target <= 0 && !doNotResetOnFilled)
        {
            current.value = 1f;
            Stop();
            return;
        }
        if (!ongoing.value)
            return;
        current.value += val / target;
        if (current.value >= 1)
            current.value = 0;
    }
}


public class PingPongAccumulator : ForwardAccumulator
{

   bool goingForward = true;
    
   public override void Push(float val)
   {
       if (target <= 0 && !doNotResetOnFilled)
       {
           current.value = 1f;
           Stop();
           return;
       }
       if (!ongoing.value)
           return;
       if (goingForward)
           current.value += val / target;
       else
           current.value -= val / target;
       // Direction flips once current reaches a bound; values are not clamped, so current can
       // overshoot past 0 or 1 by up to one step.
       if (current.value >= 1 || current.value <= 0)
           goingForward = !goingForward;
   }
}
