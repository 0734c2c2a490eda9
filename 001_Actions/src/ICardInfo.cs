/// <summary>
/// A card as the deck and card views see it.
/// </summary>
public interface ICardInfo
{
	string id { get; }
	int numericId { get; }
	CardType type { get; }
	string iconName { get; }
	ICell<float> finalCost();
}
