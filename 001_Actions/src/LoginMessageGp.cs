/// <summary>
/// Subclass of LoginMessage with no added fields or overrides.
/// </summary>
public class LoginMessageGp : LoginMessage
{
}
