using System;

public static class CellUtils
{
	/// <summary>
	/// Hands the connection to the collector and gives it back, for chaining.
	/// </summary>
	public static T AddTo<T>(this T connection, ConnectionCollector collector) where T : IDisposable
	{
		collector.Add(connection);
		return connection;
	}

	/// <summary>
	/// The tween is killed when the collector is emptied.
	/// </summary>
	public static DG.Tweening.Tween AddTo(this DG.Tweening.Tween tween, ConnectionCollector collector)
	{
		collector.Add(new DisposableAction(() => tween.Kill()));
		return tween;
	}

	/// <summary>
	/// The connection ends when the owner falls asleep.
	/// </summary>
	public static T AddTo<T>(this T connection, ILiving owner) where T : IDisposable
	{
		owner.DisposeWhenAsleep(connection);
		return connection;
	}

	/// <summary>
	/// A handle with nothing behind it, for a connection that was never made.
	/// </summary>
	public class EmptyDisposable : IDisposable
	{
		public void Dispose()
		{
		}
	}

	/// <summary>
	/// A handle whose connection is set once, possibly after the handle was handed out; one set
	/// after Dispose is disposed at once.
	/// </summary>
	public class SingleAssignmentDisposable : IDisposable
	{
		IDisposable current;
		bool disposed;

		public IDisposable Disposable
		{
			get { return current; }
			set
			{
				if (disposed)
				{
					if (value != null)
						value.Dispose();
					return;
				}
				current = value;
			}
		}

		public void Dispose()
		{
			if (disposed)
				return;
			disposed = true;
			if (current != null)
				current.Dispose();
			current = null;
		}
	}
}
