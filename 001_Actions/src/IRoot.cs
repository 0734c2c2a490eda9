/// <summary>
/// Marks an organism that is the root of a tree: the organisms below it get it as their root.
/// </summary>
public interface IRoot
{
}
