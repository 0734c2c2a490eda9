/// <summary>
/// Network message naming an event slot by id; it is dropped on reconnect.
/// </summary>
public class ActivateEventSlot : NetMessage
{
	public int id;

	public override bool DeleteOnReconnect()
	{
		return true;
	}
}
