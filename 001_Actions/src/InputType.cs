/// <summary>
/// Declares serializable input kinds numbered 0 to 7, from ActivateAbility to Pause.
/// </summary>
[System.Serializable]
public enum InputType
{
    ActivateAbility,
    ActivateConsumable,
    BattleForceExit,
    NotEnoughMana,
    ShowWaveReward,
    ShowMonsterInfo,
    ShowCardInfo,
    Pause
}
