/*
 * Processes that finish on stream events instead of on time. WaitForFirst<T1,T2> waits for a value
 * on either of two typed streams. WaitForFirst waits for a signal on any of several empty streams
 * and calls back with its position. WaitForStreamEvent waits for one stream's first value, and its
 * timeout variant also finishes when a countdown runs out, calling an optional handler. Only the
 * timeout variant does anything on Tick.
 */
using System;
using System.Collections.Generic;

public class WaitForFirst<T1, T2> : IProcess
{
    protected bool finished_;
    protected ConnectionCollector connections = new ConnectionCollector();

    public WaitForFirst(Stream<T1> stream1, Stream<T2> stream2, Action<T1> callback1, Action<T2> callback2)
    {
        connections.add = StreamAPI.FirstOnly(stream1).Listen(obj =>
        {
            callback1(obj);
            // The first stream to fire disposes both connections before finishing, so the other
            // callback cannot run afterwards.
            this.Dispose();
            finished_ = true;
        });
        connections.add = StreamAPI.FirstOnly(stream2).Listen(obj => 
        {
            callback2(obj);
            this.Dispose();
            finished_ = true;
        });
    }

    public bool finished => finished_;

    public void Tick(double dt)
    {
    }

    public void Dispose()
    {
        foreach(var d in connections) d.Dispose();
    }
}

public class WaitForFirst : IProcess
{
    protected bool finished_;
    protected ConnectionCollector connections = new ConnectionCollector();

    public WaitForFirst(IEnumerable<IEmptyStream> streams, Action<int> callback)
    {
        var index = 0;
        foreach(var s in streams)
        {
            // indexClosure copies the loop index so each listener reports its own position. For
            // example, the third stream reports 2.
            var indexClosure = index;
            // Firing one listener does not disconnect the others, so other streams can still call
            // back with their index until Dispose.
            connections.add = StreamAPI.FirstOnly(s).Listen(()=>{callback(indexClosure); finished_ = true;});
            ++index;
        }
    }

    public bool finished => finished_;

    public void Tick(double dt)
    {
    }

    public void Dispose()
    {
        connections.DisconnectAll();
    }
}

public class WaitForStreamEvent<T> : IProcess
{
    protected IDisposable connection;

    protected bool finished_;

    public WaitForStreamEvent(IStream<T> stream, Action<T> act)
    {
        connection = StreamAPI.FirstOnly(stream).Listen(val =>
        {
            // act runs before the process is marked finished, so a reader of finished sees it only
            // after the callback.
            act(val);
            finished_ = true;
        });
    }

    public virtual bool finished => finished_;

    public virtual void Tick(double dt)
    {
    }

    public void Dispose()
    {
        connection.Dispose();
    }
}

public class WaitForStreamEventTimeout<T> : WaitForStreamEvent<T>
{
    double timeout;
    readonly Action onTimeout;

    bool timeOutHappend = false;

    public WaitForStreamEventTimeout(IStream<T> stream, double timeout, Action<T> act, Action onTimeout = null) : base(stream, act)
    {
        this.timeout = timeout;
        this.onTimeout = onTimeout;
    }

    public override bool finished
    {
        get
        {
            // The process is finished when the event has arrived or when Tick has brought the
            // timeout to zero or below.
            return base.finished || timeout <= 0;
        }
    }

    public override void Tick(double dt)
    {
        timeout -= dt;
        // On expiry the stream connection is dropped before onTimeout runs, so a late event cannot
        // call act. The flag keeps later ticks from repeating the handler.
        if (!base.finished && timeout <= 0 && !timeOutHappend)
        {
            Dispose();
            if (onTimeout != null)
                onTimeout();
            timeOutHappend = true;
        }
    }
}
