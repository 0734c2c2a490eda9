/// <summary>
/// A request to dim the screen to target alpha over duration seconds; MainMenu reads target and
/// duration, delay and flag are kept as the caller gave them.
/// </summary>
public class DimState
{
	public readonly float target;
	public readonly float duration;
	public readonly float delay;
	public readonly bool flag;

	public DimState(float target, float duration, float delay = -1, bool flag = false)
	{
		this.target = target;
		this.duration = duration;
		this.delay = delay;
		this.flag = flag;
	}
}
