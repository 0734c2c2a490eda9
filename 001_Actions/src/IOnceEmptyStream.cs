/// <summary>
/// An empty stream whose listeners are each called at most once.
/// </summary>
public interface IOnceEmptyStream : IEmptyStream
{
}
