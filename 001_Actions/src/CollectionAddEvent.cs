/// <summary>
/// An element added to an observable collection, at Index.
/// </summary>
public struct CollectionAddEvent<T>
{
	public int Index;
	public T Value;

	public CollectionAddEvent(int index, T value)
	{
		Index = index;
		Value = value;
	}
}
