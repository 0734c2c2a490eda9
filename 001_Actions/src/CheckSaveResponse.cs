/// <summary>
/// Reply reporting whether a save exists; it does not increase the counter.
/// </summary>
public class CheckSaveResponse : NetMessage
{
	public bool exist;

	public override bool IncreaseCounter()
	{
		return false;
	}
}
