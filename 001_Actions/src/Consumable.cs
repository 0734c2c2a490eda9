/*
 * Describes a booster card: its id, icon, named effects and sounds, and localized text looked up
 * by id. Subclasses override Push with the coroutine that carries out the booster. The container
 * and state links are runtime-only and are left out of serialized data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

/// <summary>
/// Base of the boosters: a card used once per battle. Push is what the booster does.
/// </summary>
[Serializable]
[TypeRequired]
public class Consumable : Organism<InstanceController, InstanceController>, ICardImplementation, IId
{
	public int numericId;
	public List<string> usedEffects = new List<string>();
	public List<string> usedSounds = new List<string>();

	[NonSerialized] [NotAChild] [JsonIgnore]
	public CardContainerBase container;
	[NonSerialized] [NotAChild] [JsonIgnore]
	public ConsumableState state;

	public string id { get; set; }
	public string icon { get; set; }

	public CardType type
	{
		get { return CardType.Consumable; }
	}

	[JsonIgnore]
	public BaseLocalization localization
	{
		// A missing entry falls back to BaseLocalization.empty, so name, description and lore read
		// from that instead of failing.
		get { return LocalizationManager.instance.consumables.Find(val => val.ID == id) ?? BaseLocalization.empty; }
	}

	[JsonIgnore]
	public string name
	{
		get { return localization.GetValue("Title"); }
	}

	[JsonIgnore]
	public string description
	{
		get { return localization.GetValue("Description"); }
	}

	[JsonIgnore]
	public string lore
	{
		get { return localization.GetValue("Lore"); }
	}

	[JsonIgnore]
	public virtual string filledDescription
	{
		get { return Utils.ComposeDescription(description, this); }
	}

	/// <summary>
	/// The base booster does nothing; its coroutine ends on its first step.
	/// </summary>
	public virtual IEnumerator Push()
	{
		yield break;
	}

	public void PlayDefaultSound()
	{
		// Only the first listed sound plays, and none plays when the list is empty.
		if (usedSounds.Count > 0)
			SoundManager.PlayBattleSound(usedSounds.First(), false);
	}
}
