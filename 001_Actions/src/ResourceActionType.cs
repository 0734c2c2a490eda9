/// <summary>
/// Declares five lower-case resource action kinds numbered 0 to 4.
/// </summary>
public enum ResourceActionType
{
	random_map,
	campaign,
	add_res,
	upgrade,
    gift
}
