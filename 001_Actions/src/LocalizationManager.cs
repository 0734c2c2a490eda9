using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The texts of one locale. Each locale ships as one JSON file in the streaming assets, named
/// after the locale ("ru_Ru.json"), in the shape of LocalizationData: {"locale":..., "ui":[{"ID":...,
/// "value":...}], "abilities":[{"ID":..., "values":{"Title":..., "Description":..., "Lore":...}}], ...}.
/// </summary>
[Serializable]
public class LocalizationManager : LocalizationData
{
	public const string fallbackLocale = "ru_Ru";

	public static LocalizationManager instance;

	/// <summary>
	/// The locale the game runs in outside the editor.
	/// </summary>
	public static Cell<string> defaultLocale = new Cell<string>(fallbackLocale);

	public static string FilePath(string locale)
	{
		return Path.Combine(Application.streamingAssetsPath, locale + ".json");
	}

	/// <summary>
	/// Reads the locale's file. Both boot loads (early, before the downloads, and after them) read
	/// the same shipped file. A locale without a file falls back to ru_Ru; with no file at all every
	/// category is empty, so each lookup logs and gives BaseLocalization.empty. A category missing
	/// from the file is an empty list, never null.
	/// </summary>
	public static LocalizationManager getLocalization(string locale, bool early)
	{
		string path = FilePath(locale);
		if (!File.Exists(path) && locale != fallbackLocale)
		{
			Logger.Say("No localization for " + locale + ", using " + fallbackLocale);
			return getLocalization(fallbackLocale, early);
		}

		string json = null;
		if (File.Exists(path))
			json = File.ReadAllText(path);
		else
			Logger.Say("Localization file not found: " + path);

		LocalizationManager loc = FromJson(json, locale);
		Logger.Say("Localization " + loc.locale + (early ? " (early)" : string.Empty) + " loaded");
		return loc;
	}

	/// <summary>
	/// The texts in json (none when null), with every category present.
	/// </summary>
	public static LocalizationManager FromJson(string json, string locale)
	{
		LocalizationManager loc = json != null ? JsonConvert.DeserializeObject<LocalizationManager>(json) : null;
		if (loc == null)
			loc = new LocalizationManager();
		if (string.IsNullOrEmpty(loc.locale))
			loc.locale = locale;

		foreach (LocalizationDataType type in Enum.GetValues(typeof(LocalizationDataType)))
		{
			if (loc.GetData(type) == null)
				loc.SetData(type, new List<BaseLocalization>());
		}
		return loc;
	}

	void SetData(LocalizationDataType type, List<BaseLocalization> list)
	{
		typeof(LocalizationData).GetField(type.ToString()).SetValue(this, list);
	}
}
