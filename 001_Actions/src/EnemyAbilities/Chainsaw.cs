using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace EnemyAbilities
{
	[Serializable]
	public class Chainsaw : Damage
	{
		[NonSerialized]
		private ConnectionCollector connections;

		public override IEnumerator Activate(Unit e, InstanceController ic)
		{
			this.connections = new ConnectionCollector();
			// The target is the first hand card at the highest mana cost, compared as truncated
			// ints; an empty hand leaves ability null and the ability does nothing.
			BaseAbility ability = this.root.abilityController.hand.FirstOrDefault((BaseAbility val) => (int)val.manaCost.value == (int)this.root.abilityController.hand.Max((BaseAbility cost) => cost.manaCost.value));
			if (ability == null)
			{
				yield break;
			}
			// The new cost is half the old one rounded up, so 5 becomes 3.
			float newManaCost = (float)Math.Ceiling((double)(ability.manaCost.value / 2f));
			BattleCardView viewCard = this.root.hud.GetCardView(ability);
			yield return new BattleWait(0.2f);
			ability.effects.Add(new ChainsawEffect(newManaCost));
			yield return new BattleWait(0.2f);
			yield return new ActionProcess(base.Activate(e, ic), ic, false);
			// The card art and cost are hidden only after the base damage has resolved.
			viewCard.artwork.enabled = false;
			viewCard.manaImage.enabled = false;
			viewCard.manaCost.enabled = false;
			yield break;
		}
	}
}
