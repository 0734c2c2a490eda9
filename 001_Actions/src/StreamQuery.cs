using System;

/// <summary>
/// The stream filters, called in the static form.
/// </summary>
public static class StreamQuery
{
	public static IStream<T> Where<T>(IStream<T> stream, Func<T, bool> filter)
	{
		return stream.Where(filter);
	}

	public static IStream<T> Skip<T>(IStream<T> stream, int count)
	{
		return stream.Skip(count);
	}
}
