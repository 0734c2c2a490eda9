/// <summary>
/// Extends IProcess with a typed result property.
/// </summary>
public interface IProcess<T>: IProcess
{
	T result { get; }
}
