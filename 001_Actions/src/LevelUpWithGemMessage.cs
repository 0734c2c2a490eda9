/// <summary>
/// Network message with no fields of its own.
/// </summary>
public class LevelUpWithGemMessage : NetMessage
{
}
