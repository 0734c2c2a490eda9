/// <summary>
/// Declares five resource members, Res0 to Res4, each valued as its suffix number.
/// </summary>
public enum UpResourceType
{
	Res0	= 0,
	Res1 	= 1,
	Res2	= 2,
	Res3	= 3,
	Res4	= 4
}
