/*
 * Serializable unlock entries that apply passive bonuses. The ability variant changes an ability's
 * mana cost, or modifies its damage actions as they are prepared.
 */
using ModificatorAttrib = System.String;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class Unlock : Organism<Passive, InstanceController>
{
	public Cell<bool> isUnlock = new Cell<bool>(false);
	public int minCardLevel = 11;
	public CollorType color;
	public string description;

	public string previousId = string.Empty;
	public Cell<UpgradeResource> upPrice;
	public List<ModificatorAttrib> attr;

	public string id { get; set; }

	[Newtonsoft.Json.JsonIgnore]
	public virtual string filledDescription {
		get { return Utils.ComposeDescription(description, this, 0); }
	}
}

[System.Serializable]
public class AbilityUnlock : Unlock {
	public AbilityUnlock()
	{
		
	}
}

[System.Serializable]
public class FreiendWeaponUnlock : Unlock
{
	public WeaponUpgradeType upgradeType;

	[IsPercentValue][AbilityAttrib(0)] public float mod = 0.2f;

	public override void Spread()
	{
		base.Spread();
	}
}

[System.Serializable]
public class FreiendAbilityUnlock : Unlock
{
	[BasicText][AbilityAttrib(0)] public string ability;
	public AbilityUpgrade type;
	[IsPercentValue][AbilityAttrib(1)] public float mod = 0.2f;
	[Integral][AbilityAttrib(2)] public int mod2 = 1;

	public override void Spread() {
		base.Spread();

		// An empty ability id means the unlock affects nothing.
		if (ability == string.Empty)
			return;

		if (type == AbilityUpgrade.Manacost) {
			// Only the first hand ability with a matching id is affected by mod2, and no listener
			// is registered.
			var abil = root.abilityController.hand.FirstOrDefault(val => val.id == ability);
			if (abil != null) {
				abil.extraCost.Affect(this, new Cell<float>(mod2));
			}
			return;
		}

		// Keeps the subscription in collect. Matching damage actions whose source damage truncates
		// to zero are edited as they pass through actionPrepare. For example, Damage with mod 0.2
		// turns 100 damage into 120, while CritChance adds 0.2 to crit chance.
		collect = root.actionPrepare.Listen(val => {
			if (val is Actions.DamageEnemies) {
				var attack = (val as Actions.DamageEnemies).hit;
				if ((int) attack.sourceDamage == 0) {
					if (attack.id == ability) {
						switch (type) {
							case AbilityUpgrade.CritChance:
								attack.critChance += mod;
								break;
							case AbilityUpgrade.Damage:
								attack.damage += attack.damage*mod;
								break;
							case AbilityUpgrade.CritMultiplier:
								attack.critMult += mod;
								break;
							default:
								throw new System.ArgumentOutOfRangeException();
						}
					}
				}
			}
		});
	}
}
