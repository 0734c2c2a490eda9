/// <summary>
/// LoginMessage variant with no members beyond the base class.
/// </summary>
public class LoginMessageOk : LoginMessage
{
}
