using System.Collections.Generic;

/// <summary>
/// A collection that tells what happens to it: each add, remove and replace with the element and
/// its index, and each reset (when it was cleared).
/// </summary>
public interface IObservableCollection<T> : IEnumerable<T>
{
	IStream<CollectionAddEvent<T>> ObserveAdd();
	IStream<CollectionRemoveEvent<T>> ObserveRemove();
	IStream<CollectionReplaceEvent<T>> ObserveReplace();
	IStream<UniRx.Unit> ObserveReset();
}
