/// <summary>
/// Network message carrying the selected deck index, which can be set through the constructor.
/// </summary>
public class DeckIndexChanged : NetMessage
{
	public int selectedDeckIndex;

	public DeckIndexChanged()
	{
	}

	public DeckIndexChanged(int selectedDeckIndex)
	{
		this.selectedDeckIndex = selectedDeckIndex;
	}
}
