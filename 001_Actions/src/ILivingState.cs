/// <summary>
/// Declares a read-only isAlive flag.
/// </summary>
public interface ILivingState
{
    bool isAlive { get; }
}
