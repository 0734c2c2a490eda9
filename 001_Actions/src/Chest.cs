using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// A chest's prototype in the design data. A chest that is actually held (in a slot, on a marker,
/// in a daily reward) is a ChestStored made by Materialize.
/// </summary>
[Serializable]
public class Chest : ITrophy
{
	public string id;
	public string icon;

	/// <summary>
	/// Skip cost by player level range, in ascending range order; the first range whose upper bound
	/// reaches the player level wins.
	/// </summary>
	public List<KeyValuePair<RetardedRangeIntegral, int>> skipCosts = new List<KeyValuePair<RetardedRangeIntegral, int>>();

	/// <summary>
	/// Opening time in minutes by player level range, read the same way as skipCosts.
	/// </summary>
	public List<KeyValuePair<RetardedRangeIntegral, float>> openTimeMinutes = new List<KeyValuePair<RetardedRangeIntegral, float>>();

	/// <summary>
	/// The rewards rolled when the chest is opened.
	/// </summary>
	public RewardPack rewards = new RewardPack();

	[JsonIgnore]
	public string name
	{
		get { return (LocalizationManager.instance.chests.Find(val => val.ID == id) ?? BaseLocalization.empty).GetValue("Title"); }
	}

	public Chest Clone()
	{
		return GameDataLoader.Clone(this);
	}

	/// <summary>
	/// A new held chest of this kind; shop chests are the ones made straight from the prototype.
	/// </summary>
	public ChestStored Materialize()
	{
		return new ChestStored { id = id, acquiredFrom = ChestSource.Shop };
	}

	/// <summary>
	/// Getting a chest as a trophy opens it at the player's level, once per count.
	/// </summary>
	public void Apply(PrimalBody body, int count = 1)
	{
		for (int i = 0; i < count; i++)
		{
			var chest = Materialize();
			chest.SetLevel(body.level.value);
			chest.OpenChest(body);
		}
	}
}
