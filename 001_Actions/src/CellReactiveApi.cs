using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Operators on cells. A derived cell keeps no copy of its value: it computes it from its sources
/// when read, and it connects to the sources only while it has listeners, who hear it only when
/// the computed value is different from the one they heard last.
/// </summary>
public static class CellReactiveApi
{
	/// <summary>
	/// A mutable box, for state that lambdas share.
	/// </summary>
	public class Carrier<T>
	{
		public T val;
	}

	internal class AnonymousCell<T> : ICell<T>
	{
		readonly Func<T> get;
		readonly Func<Action<T>, IDisposable> listen;

		public AnonymousCell(Func<T> get, Func<Action<T>, IDisposable> listen)
		{
			this.get = get;
			this.listen = listen;
		}

		public T value
		{
			get { return get(); }
		}

		public IDisposable ListenUpdates(Action<T> action)
		{
			return listen(action);
		}
	}

	/// <summary>
	/// listenSources connects a callback to every source and returns the handle of all of them.
	/// </summary>
	static ICell<T> Derived<T>(Func<T> get, Func<Action, IDisposable> listenSources)
	{
		return new AnonymousCell<T>(get, action =>
		{
			var last = get();
			return listenSources(() =>
			{
				var next = get();
				if (EqualityComparer<T>.Default.Equals(last, next))
					return;
				last = next;
				action(next);
			});
		});
	}

	static IDisposable Sub<T>(ICell<T> cell, Action changed)
	{
		return cell.ListenUpdates(_ => changed());
	}

	static IDisposable All(params IDisposable[] connections)
	{
		return new DisposableAction(() =>
		{
			foreach (var c in connections)
				c.Dispose();
		});
	}

	public static IDisposable Bind<T>(this ICell<T> cell, Action<T> OnChange)
	{
		OnChange(cell.value);
		return cell.ListenUpdates(OnChange);
	}

	public static IDisposable Bind<T>(this ICell<T> cell, Action OnChange)
	{
		OnChange();
		return Sub(cell, OnChange);
	}

	public static IDisposable OnChanged<T>(this ICell<T> cell, Action action)
	{
		return Sub(cell, action);
	}

	/// <summary>
	/// The first call gets (current, current) unless immediately is false; each change after gets
	/// (previous, new).
	/// </summary>
	public static IDisposable BindHistoric<T>(this ICell<T> cell, Action<T, T> action, bool immediately = true)
	{
		var prev = cell.value;
		if (immediately)
			action(prev, prev);
		return cell.ListenUpdates(val =>
		{
			var p = prev;
			prev = val;
			action(p, val);
		});
	}

	/// <summary>
	/// Like Bind, with a collector for what the action connects for this value: it is emptied
	/// before the next value comes and when the binding ends.
	/// </summary>
	public static IDisposable WhateverBind<T>(this ICell<T> cell, Action<T, ConnectionCollector> action)
	{
		var inner = new ConnectionCollector();
		var connection = cell.Bind(val =>
		{
			inner.DisconnectAll();
			action(val, inner);
		});
		return All(connection, inner);
	}

	public static ICell<R> Select<T, R>(this ICell<T> cell, Func<T, R> map)
	{
		return Derived(() => map(cell.value), changed => Sub(cell, changed));
	}

	public static ICell<R> Map<T, R>(this ICell<T> cell, Func<T, R> map)
	{
		return cell.Select(map);
	}

	public static ICell<R> Merge<T1, T2, R>(this ICell<T1> c1, ICell<T2> c2, Func<T1, T2, R> merge)
	{
		return Derived(() => merge(c1.value, c2.value), changed => All(Sub(c1, changed), Sub(c2, changed)));
	}

	public static ICell<R> Merge<T1, T2, T3, T4, R>(this ICell<T1> c1, ICell<T2> c2, ICell<T3> c3, ICell<T4> c4, Func<T1, T2, T3, T4, R> merge)
	{
		return Derived(() => merge(c1.value, c2.value, c3.value, c4.value),
			changed => All(Sub(c1, changed), Sub(c2, changed), Sub(c3, changed), Sub(c4, changed)));
	}

	/// <summary>
	/// The cell chosen by the first cell's value, combined with that value; when the first cell
	/// changes, the chosen cell is chosen again.
	/// </summary>
	public static ICell<R> SelectMany<T, U, R>(this ICell<T> cell, Func<T, ICell<U>> select, Func<T, U, R> result)
	{
		return Derived(() =>
		{
			var val = cell.value;
			return result(val, select(val).value);
		}, changed =>
		{
			var inner = Sub(select(cell.value), changed);
			var outer = Sub(cell, () =>
			{
				inner.Dispose();
				inner = Sub(select(cell.value), changed);
				changed();
			});
			return new DisposableAction(() =>
			{
				outer.Dispose();
				inner.Dispose();
			});
		});
	}

	public static ICell<U> SelectMany<T, U>(this ICell<T> cell, Func<T, ICell<U>> select)
	{
		return cell.SelectMany(select, (t, u) => u);
	}

	/// <summary>
	/// Follows the cell that the outer cell currently holds.
	/// </summary>
	public static ICell<T> Join<T>(this ICell<ICell<T>> cell)
	{
		return cell.SelectMany(inner => inner);
	}

	/// <summary>
	/// The values of the given cells, in their order, as one cell of lists.
	/// </summary>
	public static ICell<List<T>> ToCellOfCollection<T>(this IEnumerable<ICell<T>> source)
	{
		var cells = source.ToList();
		return new AnonymousCell<List<T>>(() => cells.Select(c => c.value).ToList(), action =>
			All(cells.Select(c => Sub(c, () => action(cells.Select(x => x.value).ToList()))).ToArray()));
	}

	public static ICell<List<T>> ToCellOfCollection<TItem, T>(this IEnumerable<TItem> source, Func<TItem, ICell<T>> select)
	{
		return source.Select(select).ToCellOfCollection();
	}

	/// <summary>
	/// A stored copy that follows the cell from now on, so the value is computed once per change
	/// instead of on every read.
	/// </summary>
	public static ICell<T> Materialize<T>(this ICell<T> cell)
	{
		var res = new Cell<T>();
		res.SetInputCell(cell);
		return res;
	}

	/// <summary>
	/// Each change that passes the filter, with the new value.
	/// </summary>
	public static IStream<T> Where<T>(this ICell<T> cell, Func<T, bool> filter)
	{
		return new StreamAPI.AnonymousStream<T>(action => cell.ListenUpdates(val =>
		{
			if (filter(val))
				action(val);
		}));
	}

	/// <summary>
	/// Fires on each change to a value that passes the filter.
	/// </summary>
	public static IEmptyStream When<T>(this ICell<T> cell, Func<T, bool> filter)
	{
		return cell.Where(filter);
	}

	/// <summary>
	/// Fires on each change to true.
	/// </summary>
	public static IEmptyStream When(this ICell<bool> cell)
	{
		return cell.When(val => val);
	}

	/// <summary>
	/// Fires once, at once if the value already passes the filter, or else on the first change
	/// that does.
	/// </summary>
	public static IEmptyStream WhenOnce<T>(this ICell<T> cell, Func<T, bool> filter)
	{
		return new AnonymousEmptyStream(action =>
		{
			if (filter(cell.value))
			{
				action();
				return new CellUtils.EmptyDisposable();
			}
			var handle = new CellUtils.SingleAssignmentDisposable();
			handle.Disposable = cell.ListenUpdates(val =>
			{
				if (!filter(val))
					return;
				handle.Dispose();
				action();
			});
			return handle;
		});
	}

	/// <summary>
	/// A stream that gives each listener the current value at once and every change after.
	/// </summary>
	public static IStream<T> AsStream<T>(this ICell<T> cell)
	{
		return new StreamAPI.AnonymousStream<T>(cell.Bind);
	}

	/// <summary>
	/// Calls the action with the current values at once and again whenever any of them changes.
	/// </summary>
	public static IDisposable CombineBind<T1, T2>(this ICell<T1> c1, ICell<T2> c2, Action<T1, T2> action)
	{
		Action call = () => action(c1.value, c2.value);
		call();
		return All(Sub(c1, call), Sub(c2, call));
	}

	public static IDisposable CombineBind<T1, T2, T3, T4, T5>(this ICell<T1> c1, ICell<T2> c2, ICell<T3> c3, ICell<T4> c4, ICell<T5> c5,
		Action<T1, T2, T3, T4, T5> action)
	{
		Action call = () => action(c1.value, c2.value, c3.value, c4.value, c5.value);
		call();
		return All(Sub(c1, call), Sub(c2, call), Sub(c3, call), Sub(c4, call), Sub(c5, call));
	}

	public static IDisposable CombineBind<T1, T2, T3, T4, T5, T6, T7, T8, T9>(this ICell<T1> c1, ICell<T2> c2, ICell<T3> c3, ICell<T4> c4,
		ICell<T5> c5, ICell<T6> c6, ICell<T7> c7, ICell<T8> c8, ICell<T9> c9, Action<T1, T2, T3, T4, T5, T6, T7, T8, T9> action)
	{
		Action call = () => action(c1.value, c2.value, c3.value, c4.value, c5.value, c6.value, c7.value, c8.value, c9.value);
		call();
		return All(Sub(c1, call), Sub(c2, call), Sub(c3, call), Sub(c4, call), Sub(c5, call), Sub(c6, call), Sub(c7, call),
			Sub(c8, call), Sub(c9, call));
	}
}
