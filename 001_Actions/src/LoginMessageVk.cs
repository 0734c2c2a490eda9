/// <summary>
/// Subclass of LoginMessage that declares nothing of its own.
/// </summary>
public class LoginMessageVk : LoginMessage
{
}
