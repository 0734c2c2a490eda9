using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A list that tells what happens to it: each add, remove and replace with its index, each reset
/// (clear), and its count. Listeners hear a change after the list holds it. In the save it is a
/// plain array; listeners are runtime only.
/// </summary>
[Serializable]
public class InorganicCollection<T> : IList<T>, IObservableCollection<T>
{
	protected List<T> items = new List<T>();

	[NonSerialized]
	Stream<CollectionAddEvent<T>> added;
	[NonSerialized]
	Stream<CollectionRemoveEvent<T>> removed;
	[NonSerialized]
	Stream<CollectionReplaceEvent<T>> replaced;
	[NonSerialized]
	Stream<UniRx.Unit> reset;
	[NonSerialized]
	Stream<int> countChanged;
	[NonSerialized]
	Cell<ICollection<T>> cell;
	[NonSerialized]
	object inserting;

	public int Count
	{
		get { return items.Count; }
	}

	public bool IsReadOnly
	{
		get { return false; }
	}

	public T this[int index]
	{
		get { return items[index]; }
		set { Replace(index, value); }
	}

	/// <summary>
	/// The elements as a cell: a fresh copy of them after every change.
	/// </summary>
	public ICell<ICollection<T>> asCell
	{
		get { return cell ?? (cell = new Cell<ICollection<T>>(items.ToList())); }
	}

	public ICell<int> CountCell()
	{
		return asCell.Select(c => c.Count);
	}

	public IStream<CollectionAddEvent<T>> ObserveAdd()
	{
		return added ?? (added = new Stream<CollectionAddEvent<T>>());
	}

	public IStream<CollectionRemoveEvent<T>> ObserveRemove()
	{
		return removed ?? (removed = new Stream<CollectionRemoveEvent<T>>());
	}

	public IStream<CollectionReplaceEvent<T>> ObserveReplace()
	{
		return replaced ?? (replaced = new Stream<CollectionReplaceEvent<T>>());
	}

	public IStream<UniRx.Unit> ObserveReset()
	{
		return reset ?? (reset = new Stream<UniRx.Unit>());
	}

	public IStream<int> ObserveCountChanged()
	{
		return countChanged ?? (countChanged = new Stream<int>());
	}

	/// <summary>
	/// Called when an element has come in, before anyone hears of it.
	/// </summary>
	protected virtual void OnInserted(T item)
	{
	}

	/// <summary>
	/// Called when an element has left, before anyone hears of it.
	/// </summary>
	protected virtual void OnRemoved(T item)
	{
	}

	void Changed(bool countChanges)
	{
		if (cell != null)
			cell.value = items.ToList();
		if (countChanges && countChanged != null)
			countChanged.Send(items.Count);
	}

	public void Add(T item)
	{
		Insert(items.Count, item);
	}

	public void AddRange(IEnumerable<T> range)
	{
		foreach (var item in range.ToList())
			Add(item);
	}

	/// <summary>
	/// Adds the element unless one of the same type is there already; false when it was not added.
	/// </summary>
	public bool AddIfNotContainsType(T item)
	{
		if (items.Any(i => i.GetType() == item.GetType()))
			return false;
		Add(item);
		return true;
	}

	/// <summary>
	/// An element that leaves again while it is coming in (OnInserted) is heard of neither way.
	/// </summary>
	public void Insert(int index, T item)
	{
		items.Insert(index, item);
		inserting = item;
		OnInserted(item);
		inserting = null;
		if (index >= items.Count || !EqualityComparer<T>.Default.Equals(items[index], item))
			return;
		if (added != null)
			added.Send(new CollectionAddEvent<T>(index, item));
		Changed(true);
	}

	public bool Remove(T item)
	{
		var index = items.IndexOf(item);
		if (index < 0)
			return false;
		RemoveAt(index);
		return true;
	}

	public void RemoveAt(int index)
	{
		var item = items[index];
		items.RemoveAt(index);
		OnRemoved(item);
		if (inserting != null && ReferenceEquals(inserting, item))
			return;
		if (removed != null)
			removed.Send(new CollectionRemoveEvent<T>(index, item));
		Changed(true);
	}

	public void RemoveItem(Func<T, bool> predicate)
	{
		for (var i = items.Count - 1; i >= 0; i--)
			if (predicate(items[i]))
				RemoveAt(i);
	}

	public void Replace(int index, T item)
	{
		var old = items[index];
		items[index] = item;
		OnRemoved(old);
		OnInserted(item);
		if (replaced != null)
			replaced.Send(new CollectionReplaceEvent<T>(index, old, item));
		Changed(false);
	}

	/// <summary>
	/// Listeners hear one reset, not a remove for each element.
	/// </summary>
	public void Clear()
	{
		var old = items.ToList();
		items.Clear();
		for (var i = old.Count - 1; i >= 0; i--)
			OnRemoved(old[i]);
		if (reset != null)
			reset.Send(UniRx.Unit.Default);
		if (old.Count > 0)
			Changed(true);
	}

	public int IndexOf(T item)
	{
		return items.IndexOf(item);
	}

	public int IndexOf(Func<T, bool> predicate)
	{
		return items.FindIndex(i => predicate(i));
	}

	public bool Contains(T item)
	{
		return items.Contains(item);
	}

	public void CopyTo(T[] array, int arrayIndex)
	{
		items.CopyTo(array, arrayIndex);
	}

	/// <summary>
	/// Walks a copy, so the action may change the collection.
	/// </summary>
	public void ForEach(Action<T> action)
	{
		items.ToList().ForEach(action);
	}

	/// <summary>
	/// The action runs for every element now and for every element that comes in later, and
	/// leave, when given, for every element removed or replaced, until the returned connection is
	/// disposed.
	/// </summary>
	public IDisposable ProcessEach(Action<T> action, Action<T> leave = null)
	{
		ForEach(action);
		var connections = new ConnectionCollector();
		connections.add = ObserveAdd().Listen(e => action(e.Value));
		connections.add = ObserveReplace().Listen(e =>
		{
			if (leave != null)
				leave(e.OldValue);
			action(e.NewValue);
		});
		if (leave != null)
			connections.add = ObserveRemove().Listen(e => leave(e.Value));
		return connections;
	}

	/// <summary>
	/// A live view of the elements whose cell holds true, in this collection's order, with the
	/// connection that keeps it up to date.
	/// </summary>
	public Tuple<InorganicCollection<T>, IDisposable> Filter(Func<T, ICell<bool>> predicate)
	{
		var view = new InorganicCollection<T>();
		var connections = new ConnectionCollector();
		var itemConnections = new ConnectionCollector();
		Action refill = null;
		refill = () =>
		{
			itemConnections.DisconnectAll();
			var passed = new List<T>();
			foreach (var item in items)
			{
				var pass = predicate(item);
				if (pass.value)
					passed.Add(item);
				itemConnections.add = pass.ListenUpdates(_ => refill());
			}
			if (passed.SequenceEqual(view.items))
				return;
			view.Clear();
			view.AddRange(passed);
		};
		refill();
		connections.add = ObserveAdd().Listen(refill);
		connections.add = ObserveRemove().Listen(refill);
		connections.add = ObserveReplace().Listen(refill);
		connections.add = ObserveReset().Listen(refill);
		connections.add = itemConnections;
		return Tuple.Create(view, (IDisposable) connections);
	}

	public IEnumerator<T> GetEnumerator()
	{
		return items.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
