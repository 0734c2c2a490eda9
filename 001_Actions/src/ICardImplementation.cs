/// <summary>
/// The battle object behind a card: an ability, a pet or a booster.
/// </summary>
public interface ICardImplementation
{
	string id { get; }
	CardType type { get; }
}
