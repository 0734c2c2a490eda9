/*
 * Base for effects carried by an InstanceController and identified by id. Localized texts are
 * looked up by id, with an empty localization as the fallback. When duration is positive, WakeUp
 * starts a timer driven by squadDt and puts the effect to sleep once the timer fills. The
 * exclusive and deathAfterPack flags are both true here, and subclasses override them.
 */
using UnityEngine;
using System;

using UniRx;
using Newtonsoft.Json;
using Stats;
using MsgPack.Serialization;
[Serializable]
[TypeRequired]
public class InstanceEffect : Organism<InstanceController, InstanceController>, IId
	{
	[NonSerialized]
	public ForwardAccumulator timer;
	public float duration;

	#region IId implementation
	public string id { get; set; }
	#endregion
	[JsonIgnore]
	public BaseLocalization localization
		{
		get
			{
			return LocalizationManager.instance.instanceEffects.Find (val => val.ID == id) ?? BaseLocalization.empty;
			}
		}
	[JsonIgnore]
	public string description
		{
		get
			{
			return localization.GetValue ("Title");
			}
		}
	[JsonIgnore]
	public string filledDescription
		{
		get
			{
			return Utils.ComposeDescription (description, this);
			}
		}

	public virtual bool exclusive
		{
		get
			{
			return true;
			}
		}

	public virtual bool deathAfterPack
		{
		get
			{
			return true;
			}
		}

	public override void WakeUp ()
		{
		base.WakeUp ();
		// When duration is zero or less, no timer is created; timer then stays null, and Delay
		// cannot be used.
		if (duration > 0)
			{
			timer = new ForwardAccumulator (root.squadDt, duration);
			timer.Restart ();
			timer.filled.Listen (ToSleep);
			collect = timer;

			}
		}

	#region Gui
	public virtual string icon { get; set; }

	#endregion
	public void Delay (float time)
		{
		timer.Delay (time);
		}

	/// <summary>
	/// The scaling level is read from the owning controller's root level, not from a card state.
	/// </summary>
	public float GetStatOfCurrentLevel (AbilityStat stat)
		{
		return stat.scaling (GameData.instance.battleDesign.DamageStatScaling (root.root.level.value));
		}
	}
