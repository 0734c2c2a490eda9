/// <summary>
/// Which enemies an ability strikes: the front slot, one back slot, the back row, everyone, or a
/// random pick.
/// </summary>
public enum AbilityTarget
{
	Front,
	Back,
	BackRow,
	All,
	RandomSingle,
	RandomMulty
}
