/*
 * Draws a compact card as either an ability card, a passive card or a consumable icon, with
 * optional "new" text, duplicate count and upgrade arrow. For ability and passive cards with the
 * arrow enabled, BindUpgrade combines the needed and owned resources with the duplicate threshold.
 * From that it shows the arrow and decides whether it animates.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ChestCardViewSimple : AbstractGameObject
{
public Image bg;
public Image bgCard;
public Image iconConsumbale;
public Image arrow;
public Text manaCost;
public Text newText;
public Text duplicatesCount;


public virtual void Fill(CardContainerBase data, int duplicates = 0, bool isNew = false, bool needArrow = false, bool needCountText = false)
{
		manaCost.text = string.Empty;

		newText.Localize("inventory.card_new", LocalizationDataType.ui);
		newText.SetActiveSafe(isNew);

		arrow.SetActiveSafe(needArrow);

		bg.GetComponent<Image>().enabled = needCountText;
		duplicatesCount.SetActiveSafe(needCountText);
		duplicatesCount.text = string.Format("X {0}",duplicates);


		bgCard.SetActiveSafe(data.type != CardType.Consumable);
		iconConsumbale.SetActiveSafe(data.type == CardType.Consumable);
		switch(data.type)
		{
				case CardType.Ability:
						var ac = (AbilityContainer)data;
						connections.Add(bgCard.SetSprite(TagEnum.ability_card, data.iconName));

						if(needArrow)
						{

								BindUpgrade<AbilityState>(ac.state, duplicates);
						}
						break;
				case CardType.Passives:
						var pc = (PassiveContainer)data;

						connections.Add(bgCard.SetSprite(TagEnum.pet_card, data.iconName));
						if(needArrow)
						{
								BindUpgrade<PassiveState>(pc.state, duplicates);
						}
						break;
				case CardType.Consumable:

						connections.Add(iconConsumbale.SetSprite(TagEnum.consumable, data.iconName));
						break;
		}
}

/// <summary>
/// The owned amount comes from upgradeResources under the key formed by the carrier's resource type
/// name followed by its colour. The arrow is shown when duplicates reach the threshold and animates
/// only when the resources also suffice. For example, a need of 50, 30 owned, 4 duplicates and a
/// threshold of 3 show a still arrow.
/// </summary>
protected void BindUpgrade<T>(CardState info, int duplicates)
{
		// Removes the arrow's Animator before ArrowAnimator is fetched or added on the same
		// object.
		Destroy(arrow.GetComponent<Animator>());

		var needUpgrade = info.resourceNeededToUpgrade

				.SelectMany(need => GameController.instance.primalBody.upgradeResources[info.carrier.resType.ToString() + info.carrier.color],
						(need, have) => new {need, have})
				.SelectMany(a => info.duplicatesNeededToUpgrade,
						(a, duplNeed) => new {can = a.have >= a.need.count && duplicates >= duplNeed, a.need, a.have, haveDuplicate = duplicates >= duplNeed, maxLevel = false});

		var arrowAnimator = arrow.gameObject.GetOrAddComponent<ArrowAnimator>();
		connections.Add(needUpgrade.Bind(val =>
		{
				arrow.SetActiveSafe(!val.maxLevel && val.haveDuplicate);
				arrowAnimator.play = val.can;
		}));
}

private void OnDisable()
{
		connections.DisconnectAll();
}
}
