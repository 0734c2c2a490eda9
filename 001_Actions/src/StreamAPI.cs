using System;
using System.Collections.Generic;

/// <summary>
/// Operators on streams. A derived stream holds no listeners of its own: each listener is
/// connected to the source streams and the handle it gets back ends those connections.
/// </summary>
public static class StreamAPI
{
	internal class AnonymousStream<T> : IStream<T>
	{
		readonly Func<Action<T>, IDisposable> listen;

		public AnonymousStream(Func<Action<T>, IDisposable> listen)
		{
			this.listen = listen;
		}

		public IDisposable Listen(Action<T> action)
		{
			return listen(action);
		}

		public IDisposable Listen(Action action)
		{
			return listen(_ => action());
		}
	}

	/// <summary>
	/// For listeners written with a (unused) parameter.
	/// </summary>
	public static IDisposable Listen(this IEmptyStream stream, Action<UniRx.Unit> action)
	{
		return stream.Listen(() => action(UniRx.Unit.Default));
	}

	public static IStream<T> Where<T>(this IStream<T> stream, Func<T, bool> filter)
	{
		return new AnonymousStream<T>(action => stream.Listen(val =>
		{
			if (filter(val))
				action(val);
		}));
	}

	public static IEmptyStream Where(this IEmptyStream stream, Func<bool> filter)
	{
		return new AnonymousEmptyStream(action => stream.Listen(() =>
		{
			if (filter())
				action();
		}));
	}

	public static IStream<R> Select<T, R>(this IStream<T> stream, Func<T, R> map)
	{
		return new AnonymousStream<R>(action => stream.Listen(val => action(map(val))));
	}

	/// <summary>
	/// Only the values of the given subtype, as that subtype.
	/// </summary>
	public static IStream<TSub> Only<T, TSub>(this IStream<T> stream) where TSub : class, T
	{
		return stream.Where(val => val is TSub).Select(val => val as TSub);
	}

	public static IStream<TAction> BattleActionIs<TAction>(this IStream<BattleAction> stream) where TAction : BattleAction
	{
		return stream.Only<BattleAction, TAction>();
	}

	/// <summary>
	/// Passes on the first value only and then lets go of the source.
	/// </summary>
	public static IStream<T> FirstOnly<T>(this IStream<T> stream)
	{
		return new AnonymousStream<T>(action =>
		{
			var handle = new CellUtils.SingleAssignmentDisposable();
			var fired = false;
			handle.Disposable = stream.Listen(val =>
			{
				if (fired)
					return;
				fired = true;
				handle.Dispose();
				action(val);
			});
			return handle;
		});
	}

	public static IEmptyStream FirstOnly(this IEmptyStream stream)
	{
		return new AnonymousEmptyStream(action =>
		{
			var handle = new CellUtils.SingleAssignmentDisposable();
			var fired = false;
			handle.Disposable = stream.Listen(() =>
			{
				if (fired)
					return;
				fired = true;
				handle.Dispose();
				action();
			});
			return handle;
		});
	}

	public static IStream<T> Once<T>(this IStream<T> stream)
	{
		return stream.FirstOnly();
	}

	public static IEmptyStream Once(this IEmptyStream stream)
	{
		return stream.FirstOnly();
	}

	/// <summary>
	/// Lets the first count values go by and passes on the rest; each listener counts for itself.
	/// </summary>
	public static IStream<T> Skip<T>(this IStream<T> stream, int count)
	{
		return new AnonymousStream<T>(action =>
		{
			var skipped = 0;
			return stream.Listen(val =>
			{
				if (skipped < count)
				{
					skipped++;
					return;
				}
				action(val);
			});
		});
	}

	/// <summary>
	/// Fires whenever any of the streams fires.
	/// </summary>
	public static IEmptyStream MergeWith(this IEmptyStream stream, params IEmptyStream[] others)
	{
		return new AnonymousEmptyStream(action =>
		{
			var connections = new ConnectionCollector();
			connections.add = stream.Listen(action);
			foreach (var other in others)
				connections.add = other.Listen(action);
			return connections;
		});
	}

	/// <summary>
	/// For each value, switches to the stream it chooses and passes on that stream's values
	/// combined with it; the stream chosen before is let go.
	/// </summary>
	public static IStream<R> SelectMany<T, U, R>(this IStream<T> stream, Func<T, IStream<U>> select, Func<T, U, R> result)
	{
		return new AnonymousStream<R>(action =>
		{
			IDisposable inner = null;
			var outer = stream.Listen(val =>
			{
				if (inner != null)
					inner.Dispose();
				inner = select(val).Listen(u => action(result(val, u)));
			});
			return new DisposableAction(() =>
			{
				outer.Dispose();
				if (inner != null)
					inner.Dispose();
			});
		});
	}

	/// <summary>
	/// A cell that starts at seed and folds in each value sent. It follows the stream only while
	/// someone listens to it; in between it keeps the value it reached.
	/// </summary>
	public static ICell<TAcc> Accumulate<T, TAcc>(this IStream<T> stream, TAcc seed, Func<TAcc, T, TAcc> fold)
	{
		var state = seed;
		var updates = new Stream<TAcc>();
		var listeners = 0;
		IDisposable connection = null;
		return new CellReactiveApi.AnonymousCell<TAcc>(() => state, action =>
		{
			var listening = updates.Listen(action);
			if (listeners++ == 0)
			{
				connection = stream.Listen(val =>
				{
					var next = fold(state, val);
					if (EqualityComparer<TAcc>.Default.Equals(next, state))
						return;
					state = next;
					updates.Send(next);
				});
			}
			return new DisposableAction(() =>
			{
				listening.Dispose();
				if (--listeners == 0)
				{
					connection.Dispose();
					connection = null;
				}
			});
		});
	}

	/// <summary>
	/// A cell holding the last value sent, starting from the given one while it is listened to.
	/// </summary>
	public static ICell<T> Hold<T>(this IStream<T> stream, T initial)
	{
		return stream.Accumulate(initial, (last, val) => val);
	}

	/// <summary>
	/// Listens after every ordinary listener of the stream, even ones that start later.
	/// </summary>
	public static IDisposable LateListen<T>(this Stream<T> stream, Action<T> action)
	{
		return stream.LateListen(action);
	}

	public static IDisposable LateListen(this EmptyStream stream, Action<UniRx.Unit> action)
	{
		return stream.LateListen(() => action(UniRx.Unit.Default));
	}
}
