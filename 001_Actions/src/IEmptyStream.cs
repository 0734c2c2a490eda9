/*
 * Declares a stream without payload whose Listen takes a parameterless action and returns an
 * IDisposable.
 */
using System;

public interface IEmptyStream
{
	IDisposable Listen(Action action);
}
