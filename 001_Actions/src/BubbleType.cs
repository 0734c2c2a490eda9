/// <summary>
/// The speech bubble a text is shown in: the big advice bubble, or the medium one with the
/// speaker's icon.
/// </summary>
public enum BubbleType
{
	AdviceBig,
	AdviceMedium
}
