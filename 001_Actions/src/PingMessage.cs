/// <summary>
/// Network message with no fields; it is dropped on reconnect and does not increase the counter.
/// </summary>
public class PingMessage : NetMessage
{
	public override bool DeleteOnReconnect()
	{
		return true;
	}

	public override bool IncreaseCounter()
	{
		return false;
	}
}
