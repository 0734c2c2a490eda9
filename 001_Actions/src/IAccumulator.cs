/// <summary>
/// A timer that fills up: active while it runs, filled when it is full, Restart to run it again
/// from the start.
/// </summary>
public interface IAccumulator
{
	ICell<bool> active { get; }
	IEmptyStream filled { get; }
	void Restart();
}
