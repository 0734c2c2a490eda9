/// <summary>
/// Reply to a session check with a success flag, a login type and a linked id.
/// </summary>
public class CheckSessionResponse : NetMessage
{
	public bool success;

	public LoginType loginType;
	public string linkedId;
}
