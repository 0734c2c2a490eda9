/// <summary>
/// Pack difficulty; the value indexes per-difficulty tables.
/// </summary>
public enum Difficulty
{
	Easy,
	Normal,
	Hard
}
