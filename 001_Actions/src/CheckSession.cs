/// <summary>
/// Network message carrying a session id; it is dropped on reconnect and does not increase the
/// counter.
/// </summary>
public class CheckSession : NetMessage
{
	public string sessionId;

	public override bool DeleteOnReconnect()
	{
		return true;
	}

	public override bool IncreaseCounter()
	{
		return false;
	}
}
