/// <summary>
/// LoginMessage subclass; it inherits every field and override unchanged.
/// </summary>
public class LoginMessageFb : LoginMessage
{
}
