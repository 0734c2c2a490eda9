/*
 * Process with a result slot that finishes the moment the result is set. Ticking does nothing, so
 * other code must set it.
 */
using UnityEngine;
using UniRx;

public class ProcessValueSet<T> : IProcess<T>
{
    T _result;

    public bool finished { get; private set; }

    public void Tick(double dt)
    {
    }

    public void Dispose()
    {
    }

    public T result
    {
        get
        {
            return _result;
        }
        set
        {
            _result = value;
            finished = true;
        }
    }
}
