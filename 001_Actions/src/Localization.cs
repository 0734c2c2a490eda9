/*
 * Looks up localized strings by ID within a category list obtained from
 * LocalizationManager.instance, either writing the value into a UI Text or returning it as a
 * string. Both extension methods search the list for the first non-null entry whose ID equals the
 * given id. When none matches, they log a message and fall back to BaseLocalization.empty.
 * LocalizationData holds one list per category for a single locale, and its GetData maps a
 * LocalizationDataType to the matching list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Localization
{
    /// <summary>
    /// Extension on Text; dataType defaults to the ui list. The lookup runs before the null check
    /// on text, so a missing id is still logged when text is null, and in that case nothing is
    /// assigned.
    /// </summary>
    public static void Localize(this Text text, string id, LocalizationDataType dataType = LocalizationDataType.ui)
    {
        var locs = LocalizationManager.instance;
        var data = locs.GetData(dataType);

        // Find returns the first match in list order, so with duplicate IDs the earlier entry
        // wins; null entries are skipped rather than throwing on val.ID.
        var locData = data.Find(val => val != null && val.ID == id);
        if (locData == null)
        {
            // Substituting the empty entry instead of returning lets GetValue below run without a
            // null check.
            locData = BaseLocalization.empty;
            Logger.Say("Couldn't find the locale id: " + id);
        }

        if (text != null)
        {
            text.text = locData.GetValue();
        }
        else
            Logger.Say("text component is null");
    }

    /// <summary>
    /// Same lookup as Localize but returns the value, for callers without a Text component, e.g.
    /// someId.GetLocale(LocalizationDataType.quests).
    /// </summary>
    public static string GetLocale(this string id, LocalizationDataType dataType = LocalizationDataType.ui)
    {
        var locs = LocalizationManager.instance;
        var data = locs.GetData(dataType);

        var locData = data.Find(val => val != null && val.ID == id);
        if (locData == null)
        {
            locData = BaseLocalization.empty;
            Logger.Say("Couldn't find the locale id: " + id);
        }

        return locData.GetValue();
    }
}

/// <summary>
/// Serializable lets Unity's serializer populate these public fields by name.
/// </summary>
[Serializable]
public class LocalizationData
{
    public string locale;
    public List<BaseLocalization> abilities;
    public List<BaseLocalization> pets;
    public List<BaseLocalization> consumables;
    public List<BaseLocalization> monsterAbilities;
    public List<BaseLocalization> monsterEffects;
    public List<BaseLocalization> monsters;
    public List<BaseLocalization> nodes;
    public List<BaseLocalization> quests;
    public List<BaseLocalization> chests;
    public List<BaseLocalization> cutscenes;
    public List<BaseLocalization> crystals;
    public List<BaseLocalization> ui;
    public List<BaseLocalization> misc;
    public List<BaseLocalization> instanceEffects;
    public List<BaseLocalization> swears;
    public List<BaseLocalization> push;
    public List<BaseLocalization> hint;

    /// <summary>
    /// Each enum value returns its same-named field, even though the case order differs from the
    /// field order. The list itself is returned, so changes made through it affect this object. A
    /// value outside the listed cases throws ArgumentOutOfRangeException.
    /// </summary>
    public List<BaseLocalization> GetData(LocalizationDataType dataType)
    {
        switch (dataType)
        {
            case LocalizationDataType.abilities:
                return abilities;
            case LocalizationDataType.pets:
                return pets;
            case LocalizationDataType.consumables:
                return consumables;
            case LocalizationDataType.monsterAbilities:
                return monsterAbilities;
            case LocalizationDataType.monsterEffects:
                return monsterEffects;
            case LocalizationDataType.monsters:
                return monsters;
            case LocalizationDataType.nodes:
                return nodes;
            case LocalizationDataType.quests:
                return quests;
            case LocalizationDataType.chests:
                return chests;
            case LocalizationDataType.cutscenes:
                return cutscenes;
            case LocalizationDataType.ui:
                return ui;
            case LocalizationDataType.misc:
                return misc;
            case LocalizationDataType.instanceEffects:
                return instanceEffects;
            case LocalizationDataType.swears:
                return swears;
            case LocalizationDataType.crystals:
                return crystals;
            case LocalizationDataType.push:
                return push;
            case LocalizationDataType.hint:
                return hint;
            default:
                throw new ArgumentOutOfRangeException("dataType", dataType, null);
        }

        
    }
}
