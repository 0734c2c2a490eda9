/// <summary>
/// Where the client is in reaching the game server, in order: nothing started, about to connect,
/// connecting and logging in, applying the body the server sent, connected.
/// </summary>
public enum ConnectionStep
{
	NonInit,
	Before,
	Connect,
	ApplyBody,
	Connected
}
