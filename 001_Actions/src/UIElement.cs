/// <summary>
/// Declares six UI elements numbered 0 to 5, with all as 0.
/// </summary>
public enum UIElement
{
    all,
    hp,
    mana,
    cards,
    enemyHp,
    swap
}
