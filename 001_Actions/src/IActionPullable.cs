/// <summary>
/// An object ActionPool may hand out again while it is available.
/// </summary>
public interface IActionPullable
{
	bool isAvailable { get; }
}
