/// <summary>
/// A card parameter that the info windows list by its display name.
/// </summary>
public interface FormattableItem
{
	string name { get; }
}
