/*
 * Raises the mana cost of cards in the listed colors while this island effect is active, and binds
 * a one-time tutorial. BindTutorial waits for the first EndUnitSpawn and then watches the hand.
 * When a card of a listed color appears and the tutorial flag is unset, it plays the ModifierIntro
 * cutscene, sets the flag and disconnects both listeners.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Actions;
using UnityEngine.UI;
using TutorialUtils;
using Stats;
using System.Linq;

using MsgPack.Serialization;
[Serializable]
public class CardCostEffect : IslandEffect
	{
	[AbilityAttrib (0)]
	public List<CollorType> cardColor;
	[AbilityAttrib (1)]
	[IsPercentValue]
	public float ManaCostIncrease;
	public override void Spread ()
		{
		base.Spread ();
		var Tutorialbinded = false;
		foreach (var tColor in cardColor)
			{
			var color = tColor;
			// The increase is registered once per listed color, with this effect as its source.
			root.additionalCardCostForColor [color].Affect (this, ManaCostIncrease);
			if (root.root.tutorialCustomTrigger.randomEffectTutorial.value)
				{
				continue;
				}
			if (Tutorialbinded)
				{
				continue;
				}
			BindTutorial ();
			Tutorialbinded = true;
			}
		}

	private void BindTutorial ()
		{
		var innerConnection = new ConnectionCollector ();
		innerConnection.add = root.ActionsOfTypeDone<Actions.EndUnitSpawn> ().Once ()
			.Listen (() =>
		{
			innerConnection.add = root.abilityController.hand.asCell.Bind (val =>
			{
				if (val.Any (card => cardColor.Contains (card.color))
					&& !root.root.tutorialCustomTrigger.randomEffectTutorial.value)
					{
					var modifierIntro = root.root.gameData.cutscenes.FirstOrDefault (s => s.name == "ModifierIntro");
					var pulseAction = modifierIntro.steps.SelectMany (step => step.customActions).OfType<CardManaPulse> ().FirstOrDefault ();
					// The cutscene's pulse takes the first listed color, so cardColor needs at
					// least one entry when the tutorial fires.
					pulseAction.color = cardColor [0];
					root.ClearLastInput ();
					root.PushCommand (new Cutscene ("ModifierIntro"), true);
					root.root.tutorialCustomTrigger.randomEffectTutorial.value = true;
					innerConnection.DisconnectAll ();
					}
			});
		});
		}

	}
