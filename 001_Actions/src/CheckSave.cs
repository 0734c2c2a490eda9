/// <summary>
/// Network message asking about a save by dbId; it is dropped on reconnect and does not increase
/// the counter.
/// </summary>
public class CheckSave : NetMessage
{
	public string dbId;

	public override bool DeleteOnReconnect()
	{
		return true;
	}

	public override bool IncreaseCounter()
	{
		return false;
	}
}
