public interface IProcess
{
	bool finished { get; }
	/// <summary>
	/// Time step is a double; IProcess&lt;T&gt; adds a typed result on top.
	/// </summary>
	void Tick(double dt);
	void Dispose();
}

public interface IProcess<T>: IProcess
{
	T result { get; }
}
