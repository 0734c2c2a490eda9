/// <summary>
/// Network message carrying a marker id and a chapter id.
/// </summary>
public class PushLostChestMessage : NetMessage
{
	public int markerId;
	public int chapterId;
}
