using System;
using UnityEngine;

/// <summary>
/// A string cell kept in PlayerPrefs under its key: it starts from the stored string (or the
/// default) and stores every change.
/// </summary>
public class PersistentStringCell : Cell<string>
{
	readonly string key;

	public PersistentStringCell(string key, string defaultValue) : base(PlayerPrefs.GetString(key, defaultValue))
	{
		this.key = key;
		ListenUpdates(val =>
		{
			PlayerPrefs.SetString(this.key, val);
			PlayerPrefs.Save();
		});
	}
}
