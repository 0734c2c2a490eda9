/*
 * Models owned cards. CardState stores a card's persisted id, level, duplicate count and unlocked
 * effect ids, and derives reactive upgrade requirements from the DuplicateAmountTotal table in
 * game data. CardContainerBase wraps a state with card metadata, deck membership and acquisition.
 * CardContainer<T> pairs the container with an implementation whose AbilityStat fields it collects
 * by reflection and scales by card level. LevelUp checks the level cap, duplicates and payment
 * before it raises the level and sends stream, message and analytics events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Newtonsoft.Json;
using UniRx;
using UnityEngine;
using MsgPack.Serialization;

/// <summary>
/// Only members marked JsonProperty go to JSON, and the MessagePackMember indices fix each member's
/// slot in the binary form.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
[TypeRequired]
public class CardState : Organism<CardContainerBase, PrimalBody>
{
	[Newtonsoft.Json.JsonProperty] 
	[MessagePackMember (1)]
	public string id = "dinglefuck";

	[Newtonsoft.Json.JsonProperty] 
	[MessagePackMember (2)]
	public Cell<int> level = new Cell<int>(1);

	[Newtonsoft.Json.JsonProperty] 
	[MessagePackMember (3)]
	public Cell<bool> isNew = new Cell<bool>(true);

	[JsonProperty] 
	[MessagePackMember (4)]
	public Cell<int> duplicates = new Cell<int>(0);

	[JsonProperty] 
	[MessagePackMember (5)]
	public List<string> unlockes = new List<string>();

	protected ICell<UpgradeResource> upPrice;

	public virtual ICell<UpgradeResource> resourceNeededToUpgrade { get; private set; }

	[MessagePackMember (0)]
	public const int MaxLevel = 60;

	public CardState() {}

	public CardState(string id)
	{
		this.id = id;
	}

	/// <summary>
	/// Merge combines both cells, so the result updates when either the duplicate count or the
	/// level changes.
	/// </summary>
	public ICell<bool> duplicatesEnoughToUpgrade
	{
		get { return duplicates.Merge(duplicatesNeededToUpgrade, (d, dn) => d >= dn); }
	}

	[JsonIgnore]
	public ICell<int> duplicatesNeededToUpgrade
	{
		// Reads the table entry at index level - 1, so level 3 needs entry 2. Level 0 or below
		// gives 0 instead of indexing out of range.
		get
		{
			return level.Select(val => 
			                    {
				                    if (val - 1 >= 0)
					                    return GameData.instance.DuplicateAmountTotal[val - 1];
				                    else
					                    return 0;
			                    });
		}
	}

	[JsonIgnore]
	public ICell<int> duplicatesNeededToUpgradePrevious
	{
		// The same lookup one level back, which is the amount LevelUp required to reach the
		// current level. Levels below 2 give 0.
		get
		{
			return level.Select(val =>
			                    {
				                    if (val - 2 >= 0)
					                    return GameData.instance.DuplicateAmountTotal[val - 2];
				                    else
					                    return 0;
			                    });
		}
	}

	[JsonIgnore] 
	public ICell<int> maxLevelAvailableWithDuplicates
	{
		// Finds the last table index whose amount the duplicate count reaches. When none is
		// reached, FindLastIndex gives -1, which Math.Max lifts to 0. For example, table [2,5,9]
		// with 6 duplicates gives 1.
		get
		{
			return duplicates.Select(d =>
			                         {
				                         return Math.Max(0,GameData.instance.DuplicateAmountTotal.FindLastIndex(amount => d >= amount));
			                         });
		}
	}

	[JsonIgnore]
	public ICell<int> dublicateInThisLevel
	{
		// Duplicates counted above the previous level's requirement: 7 duplicates with a previous
		// requirement of 5 gives 2.
		get { return duplicates.Merge(duplicatesNeededToUpgradePrevious, (d, dn) => d - dn); }
	}

	

	public ICell<bool> canUpgrade
	{
		// Chains the card level, the root level, the duplicates, the requirement and the upgrade
		// price into one cell. It is true when the level is below MaxLevel, the duplicates meet
		// the requirement and the price is Available for one unit.
		get
		{
			return level.SelectMany(l => root.level, (l,pl) => new {l,pl})
			            .SelectMany(a => duplicates, (a, d) => new {a,d})
						.SelectMany(a => duplicatesNeededToUpgrade, (a, dn) => new { a,dn})
						.SelectMany(a => resourceNeededToUpgrade, 
				                    (a, rn) => a.a.a.l < MaxLevel && a.a.d >= a.dn && rn.Available(root,1));
		}
	}

	public bool LevelUp()
	{
		// Pay runs only after the level and duplicate checks pass, because && short-circuits, so a
		// failed check never reaches the payment.
		if (level.value < root.gameData.battleDesign.PlayerLevelMax
		    && duplicates.value >= duplicatesNeededToUpgrade.value
		    && resourceNeededToUpgrade.value.Pay(root, 1))
		{

			// Taken before the increment, this is the step between the current and previous
			// requirements (for example 9 - 5 = 4), and it is reported to analytics below.
			var prevReq = duplicatesNeededToUpgrade.value - duplicatesNeededToUpgradePrevious.value;
			level.value++;
			// Subscribers receive the carrier container rather than this state object.
			root.upgradeStream.Send(carrier);
			new LevelUpCardMessage
			    {
				    cardId = this.id
			    }.Send();

			// The spend category depends on whether the carrier is a weapon card.
			AnalyticsUtils.Resources(this.carrier.id,
			                         ResourceActionType.upgrade,
			                         this.resourceNeededToUpgrade.value.ToString(),
			                         this.resourceNeededToUpgrade.value.count,
			                         this.carrier.type==CardType.weapon? ResourceSpendOnType.card_ability.ToString()
				                         :ResourceSpendOnType.card_friend.ToString(),
			                         level.value.ToString(),
			                         ComeType.decome);

			AnalyticsUtils.Cards(this.carrier.type,
			                     "upgrade",
			                     String.Empty,
			                     this.level.value,
			                     prevReq,
			                     ComeType.decome,
			                     this.dublicateInThisLevel.value,
			                     String.Empty,
			                     String.Empty,
			                     String.Empty,
			                     this.carrier.id);
			return true;
		}
		else
		{
			// Also reached when payment fails, in which case the logged numbers can look as if
			// they pass.
			root.logger.Log("upgrade card failed " + level.value + "<" + MaxLevel + " "
			                + duplicates.value + ">=" + duplicatesNeededToUpgrade.value + " " + this.id, false);
			return false;
		}
	}

	/// <summary>
	/// Returns true only for a new unlock. An id already in unlockes returns false without paying.
	/// </summary>
	public bool UnlockEffect(Unlock effect)
	{
		if (!unlockes.Contains(effect.id)) //don't unlock twice
		{
			// Payment happens after the prerequisite check, so a missing previous unlock pays
			// nothing and returns false.
			if (
				((effect.previousId != String.Empty && unlockes.Contains(effect.previousId)) // unlock next
				|| effect.previousId == String.Empty) // or unlock first
				&& effect.upPrice.value.Pay(root, 1)) //pay price
			{
				// The flag and the stored id are set only after a successful payment.
				effect.isUnlock.value = true;
				unlockes.Add(effect.id);
				new UnlockCardMessage(){cardId = id}.Send();
				return true;
			}
		}

		return false;
	}
}

[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class CardContainerBase : Astray<PrimalBody>, ICardInfo, ITrophy, IId
{
	/// <summary>
	/// Each container owns its CardState, and the level property below forwards to state.level.
	/// </summary>
	public CardState state = new CardState();

	public bool unlocked = true;

	/// <summary>
	/// Defaults are an empty cost cell here and a base cost of 0 below, which subclasses can
	/// override.
	/// </summary>
	public virtual ICell<float> finalCost()
	{
		return new Cell<float>();
	}

	public virtual float baseCost()
	{
		return 0;
	}
	
	public virtual string id { get; set;}

	public virtual int numericId
	{
		get; set;
	}

	public virtual CardType type { get; set; }

	public virtual CollorType color { get; set; }

	public virtual UpResourceType resType { get; set; }

	public virtual int cardLevel { get; set; }

	public virtual string iconName { get; set; }

	public virtual BaseLocalization localization => BaseLocalization.empty;

	public virtual string name => localization.GetValue("Title");
	
	public virtual string description => localization.GetValue("Description");

	public virtual string lore => localization.GetValue("Lore");

	public virtual string filledDescription
	{
		get
		{
			return Utils.ComposeDescription(description, this, 0, 1);
		}
	}

	/// <summary>
	/// Follows the selected deck and its current build for this card's type. The cell is true when
	/// any non-null entry there has this card's id, and it updates as the deck or build changes.
	/// </summary>
	public ICell<bool> equipped
	{
		get
		{
			return root.selectedDeck.Select(deque => deque.currBuild(type).ToCellOfCollection())
			           .Join().Select(array => array.Where(val => val != null).Any(val => val.id == this.id));
		}
	}

	public ICell<int> level
	{
		get { return state.level; }
	}

	public virtual float GetParamLevel(AbilityStat stat, int level)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// r must be a PrimalBody or a BuildProvider, whose root.root is used instead, and a failed
	/// carrier or root cast is only logged. Children are then set up with this container as carrier
	/// unless notACarrier is set, and with this as root when it implements IRoot.
	/// </summary>
	public override void Setup(IOrganism c, IRoot r)
	{
		carrier = c as PrimalBody;
		root = r as PrimalBody;
		if (root == null)
		{
			root = (r as BuildProvider).root.root;
		}
		if (carrier == null && c != null)
			Logger.Say("invalid carrier object");
		if (root == null && r != null)
			Logger.Say("invalid root object");
		
		RegisterChildren();
		if (children != null)
			children.ForEach(child =>
			                 {
				                 child.Setup(notACarrier ? c : this, this as IRoot ?? root);
			                 });
	}

	/// <summary>
	/// Returns null when the state is not of type T.
	/// </summary>
	public T GetState<T>() where T : CardState
	{
		return state as T;
	}

	/// <summary>
	/// Adds count duplicates to the body's entry for this id, registering the card first if the
	/// body lacks it. With count 0 it only makes sure the card is present.
	/// </summary>
	public virtual void Apply(PrimalBody body, int count = 0)
	{
		var cardState = body.availableCards.FirstOrDefault(c => c.id == id);
		if (cardState == null)
		{
			body.AddToAvailableAndBuild(this);
			cardState = body.availableCards.FirstOrDefault(c => c.id == id);
		}
		// The increment goes to the entry found in availableCards, which need not be this object.
		cardState.state.duplicates.value += count;
	}

	public virtual void BindState(CardState s)
	{
	}
}

[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class CardContainer<T>:CardContainerBase
{
	[NotAChild]
	public T implementation;

	public List<AbilityStat> stats;

	/// <summary>
	/// Collects every public or private instance field of implementation whose type is AbilityStat
	/// or derives from it, so implementation must be set first. Damage, EffectChance and
	/// AbilityPower stats then get level-based scaling, and other stats keep their current source.
	/// </summary>
	public void RebindStats()
	{
		var fields = implementation.GetType().GetFields
			(System.Reflection.BindingFlags.Public |
			 System.Reflection.BindingFlags.NonPublic |
			 System.Reflection.BindingFlags.Instance)
		                           .Select(field => new{field, fType = field.FieldType})
		                           .Where(a => typeof(AbilityStat).IsAssignableFrom(a.fType))
		                           .Select(a => (AbilityStat) a.field.GetValue(implementation));
		
		stats = new List<AbilityStat>(fields);

		foreach (var stat in stats)
		{
			if (stat is Stats.Damage || stat is Stats.EffectChance)
			{
				// Damage and effect chance follow the battle design's scaling curve for the card
				// level. Power scales with the level itself, so level 4 gives 4. Reset is called
				// after each new source is set.
				stat.scalingSource = state.level.Select(l => 
				                                        root.gameData.battleDesign.DamageStatScaling(l));
				stat.Reset();
			}
			else if (stat is AbilityPower)
			{
				stat.scalingSource = state.level.Select(val => (float)val);
				stat.Reset();
			}
		}
	}
}
