/// <summary>
/// Declares two resource spend targets: card_friend as 0 and card_ability as 1.
/// </summary>
public enum ResourceSpendOnType
{
    card_friend,
    card_ability
}
