public enum TagEnum
{
    /// <summary>
    /// Explicit consecutive values 0 to 35; append new tags as 36 and keep existing numbers
    /// unchanged.
    /// </summary>
    common = 0,
    resource = 1,
    monster_icons = 2,
    campaign = 3,
    enemy_abilities = 4,
    chest_preview = 5,
    location = 6,
    cardInfoWindow = 7,
    inventoryLayout = 8,
    consumable = 9,
    enemyStance = 10,
    weapon_card = 11,
    chest_ui = 12,
    ability_card = 13,
    pet_card = 14,
    ability_icon = 15,
    friends_in_battle = 16,
    location_icelands = 17,
    location_pigeon_town = 18,
    location_rusty_peaks = 19,
    location_swamp = 20,
    battle_fx = 21,
    preview_bg = 22,
    shop = 23,
    battle_ui = 24,
    whatever = 25,
    quest_ui = 26,
    settings_ui = 27,
    chapter = 28,
    Islands = 29,
    mob_info = 30,
    daily_ui = 31,
    reconnect_ui = 32,
    main_menu = 33,
    chest_panel = 34,
    crystal_gift = 35
}
