/// <summary>
/// Empty class with only a parameterless constructor.
/// </summary>
public class GameDesign
{
	public GameDesign()
	{
	}
}
