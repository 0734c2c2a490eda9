/// <summary>
/// Kind of drop; Cake is the only one and the default, 0.
/// </summary>
public enum DropType
{
	Cake
}
