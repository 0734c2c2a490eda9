/// <summary>
/// Declares a table block that reports its size, disposes, and shows cells while updating length,
/// offset and forget offset by ref.
/// </summary>
public interface ITableBlock
{
	void Dispose();
	float GetSize();
	void TryShowCells(ref float containerLength, ref float offset, float startPosition, ref int forgetOffset);
}
