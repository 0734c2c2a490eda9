/*
 * Base for pet passives, the card implementation of type Passives. Its texts come from the pets
 * localization, found by id, with an empty fallback. Subclasses hook game streams in Spread and
 * report each use through activateStream. They read level-scaled stats through
 * GetStatOfCurrentLevel, which takes the level from state.
 */
using UnityEngine;
using System;
using Stats;
using System.Collections.Generic;

using JetBrains.Annotations;
using Newtonsoft.Json;
using UniRx;
using MsgPack.Serialization;

[Serializable]
[TypeRequired]
public class Passive : Organism<PassiveController, InstanceController>, ICardImplementation, IId
	{
	/// <summary>
	/// Sets nativeLocation with this passive as its owner; that field is excluded from
	/// serialization.
	/// </summary>
	public Passive ()
		{
		nativeLocation = new NativeLocation () { owner = this };
		}
	[NonSerialized]
	[NotAChild]
	[JsonIgnore]
	public PassiveState state;
	[NonSerialized]
	[NotAChild]
	[JsonIgnore]
	public CardContainerBase container;
	#region ICardImplementation implementation
	public string id { get; set; }
	public CardType type { get { return CardType.Passives; } }
	public string icon { get; set; }
	public string effectView { get; set; }
	[JsonIgnore]
	public string name { get { return localization.GetValue ("Title"); } }
	[JsonIgnore]
	public string description { get { return localization.GetValue ("Description"); } }
	[JsonIgnore]
	public string lore { get { return localization.GetValue ("Lore"); } }
	[JsonIgnore]
	public string filledDescription
		{
		get
			{
			return Utils.ComposeDescription (description, this);
			}
		}

	[JsonIgnore]
	public BaseLocalization localization
		{
		get
			{
			return LocalizationManager.instance.pets.Find (val => val.ID == id) ?? BaseLocalization.empty;
			}
		}

	[ViewAbilityAttrib (1)]
	public PetPower petPower = new PetPower ();
	public List<string> usedEffects = new List<string> ();
	public List<string> parameterList = new List<string> ();
	public string usedSound;
	public TargetType targetType { get; set; }
	public int numericId;
	public UpResourceType resType;
	public CollorType cardColor { get; set; }
	public int UnlockLvl { get; set; }
	[NonSerialized]
	[ViewAbilityAttrib (2)]
	[JsonIgnore]
	public NativeLocation nativeLocation;
	/// <summary>
	/// Subclasses signal this stream each time the passive takes effect.
	/// </summary>
	public EmptyStream activateStream = new EmptyStream ();
	/// <summary>
	/// Works like activateStream but carries a stream for the receiver to follow, such as
	/// Kriomaniac sending a dot's fellAsleep.
	/// </summary>
	public Stream<IOnceEmptyStream> activateStreamWithOption = new Stream<IOnceEmptyStream> ();

	public BioCollection<Unlock> availableUnlocks = new BioCollection<Unlock> ();
	public List<Unlock> allUnlocks = new List<Unlock> ();
	#endregion
	/// <summary>
	/// Medic and LivingShield override this to return true.
	/// </summary>
	public virtual bool isHaveEffect
		{
		get
			{
			return false;
			}
		}


	/// <summary>
	/// Needs state to be set. The level is turned into a scaling value, and the stat's scaling then
	/// maps it to the result.
	/// </summary>
	public float GetStatOfCurrentLevel (AbilityStat stat)
		{
		return stat.scaling (GameData.instance.battleDesign.DamageStatScaling (state.level.value));
		}

	/// <summary>
	/// Does the same computation at an explicit level, so it works without state.
	/// </summary>
	public float GetStatOfLevel (AbilityStat stat, int level)
		{
		return stat.scaling (GameData.instance.battleDesign.DamageStatScaling (level));
		}
	}
