using System;
using System.Collections.Generic;

/// <summary>
/// One entry of a localization category, found by ID. A plain entry has one text in value; an
/// entry with several texts (Title, Description, Lore) keeps them in values by key.
/// </summary>
[Serializable]
public class BaseLocalization
{
	/// <summary>
	/// Returned when an id has no entry: every lookup on it gives an empty string.
	/// </summary>
	public static readonly BaseLocalization empty = new BaseLocalization { ID = string.Empty };

	public string ID;
	public string value;
	public Dictionary<string, string> values;

	/// <summary>
	/// The entry's text: value, or its Title when it has only keyed texts.
	/// </summary>
	public string GetValue()
	{
		if (value != null)
			return value;
		return GetValue("Title");
	}

	/// <summary>
	/// The text under key; an entry without that key falls back to its plain value, then to "".
	/// </summary>
	public string GetValue(string key)
	{
		string text;
		if (values != null && key != null && values.TryGetValue(key, out text) && text != null)
			return text;
		return value ?? string.Empty;
	}
}
