/// <summary>
/// Declares the localization data categories numbered 0 to 16 in order, from abilities to hint.
/// </summary>
public enum LocalizationDataType
{
    abilities,
    pets,
    consumables,
    monsterAbilities,
    monsterEffects,
    monsters,
    nodes,
    quests,
    chests,
    cutscenes,
    ui,
    misc,
    instanceEffects,
    swears,
    crystals,
    push,
    hint
}
