/// <summary>
/// Network message wrapping a LoginMessage verifier and a force flag; it is dropped on reconnect.
/// </summary>
public class LinkMessage : NetMessage
{
	public LoginMessage verifier;
	public bool force;

	public override bool DeleteOnReconnect()
	{
		return true;
	}
}
