/// <summary>
/// An element removed from an observable collection; Index is where it was.
/// </summary>
public struct CollectionRemoveEvent<T>
{
	public int Index;
	public T Value;

	public CollectionRemoveEvent(int index, T value)
	{
		Index = index;
		Value = value;
	}
}
