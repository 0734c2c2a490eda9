/// <summary>
/// LoginMessage subclass that adds no members of its own.
/// </summary>
public class LoginMessageDevice : LoginMessage
{
}
