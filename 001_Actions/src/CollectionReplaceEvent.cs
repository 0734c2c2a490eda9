/// <summary>
/// The element at Index of an observable collection replaced by another.
/// </summary>
public struct CollectionReplaceEvent<T>
{
	public int Index;
	public T OldValue;
	public T NewValue;

	public CollectionReplaceEvent(int index, T oldValue, T newValue)
	{
		Index = index;
		OldValue = oldValue;
		NewValue = newValue;
	}
}
