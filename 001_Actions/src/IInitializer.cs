/// <summary>
/// Declares a single parameterless Initialize step.
/// </summary>
public interface IInitializer
{
	void Initialize();
}
