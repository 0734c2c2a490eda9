/// <summary>
/// A sync message the client applies to its own body and sends as it is, with nothing else to
/// carry (ApplyGiftSync).
/// </summary>
public class BaseSyncMessage : SyncMessage
{
}
