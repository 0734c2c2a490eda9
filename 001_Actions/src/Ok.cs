/// <summary>
/// Network message declaring no fields or overrides.
/// </summary>
public class Ok : NetMessage
{
}
