/// <summary>
/// Network message with combat data, a client hash and a client log; needSendResult defaults to
/// Application.isEditor.
/// </summary>
public class CheckBattle : NetMessage
{
	public string combat;
	public long hashClient;
	public string clientLog;
	public bool needSendResult = UnityEngine.Application.isEditor;
}
