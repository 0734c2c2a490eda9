/// <summary>
/// Levels won by surviving rather than by killing every enemy; a loss still pays the death reward.
/// </summary>
public interface ISpecialVictory
{
}
