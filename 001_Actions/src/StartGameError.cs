/// <summary>
/// Declares start game errors with explicit codes 0 to 4, where NoError is 0.
/// </summary>
public enum StartGameError
{
	NoError = 0 ,

	UnknownError = 1 ,

	WrongToken = 2 ,

	Banned = 3 ,

	DoubleLogin = 4 
}
