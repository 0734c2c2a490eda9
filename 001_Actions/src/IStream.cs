/*
 * Extends IEmptyStream with a Listen overload whose action receives a T value.
 */
using System;

public interface IStream<T>: IEmptyStream
{
	IDisposable Listen(Action<T> action);
}
