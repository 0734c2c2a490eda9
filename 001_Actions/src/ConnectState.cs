/// <summary>
/// Whether a social connector is signed in.
/// </summary>
public enum ConnectState
{
	NotConnected,
	Connecting,
	Connected
}
