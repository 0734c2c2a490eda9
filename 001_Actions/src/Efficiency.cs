/// <summary>
/// How well a card fits the current board; effective cards are highlighted. Optimal and Working
/// are the same two states under the names some abilities use.
/// </summary>
public enum Efficiency
{
	normal,
	effective,
	notEffective,
	Working = normal,
	Optimal = effective
}
