/*
 * Activates an ability from the player's hand. It stops if the ability is missing or dead, if mana
 * is short (allowing 0.05 of slack) or if the ability is locked. Otherwise it yields a SpendMana
 * action and runs the pre-activate hook. It then pushes the ability's own actions, unless one of
 * its effects is marked as making it broken. Last it runs the post-activate hook and sends the
 * success event.
 */
using System.Collections;
using System.Linq;

namespace Actions
{
	public class ActivateAbility : InputAction
	{
		public int abilHash;

		public ActivateAbility(int id)
		{
			abilHash = id;
		}

		public override IEnumerator ApplyCoro(InstanceController ic)
		{
			var ability = ic.abilityController.GetIfExists(abilHash);
			if (ability == null || !ability.isAlive)
			{
				var instE = GameData.instance.abilityPrototypes.FirstOrDefault(baseAbility => baseAbility.numericId == abilHash);
				ic.root.logger.Log("Ability not in hand: " + (instE != null ? instE.id : abilHash.ToString()));
				yield break;
			}
			// The 0.05 slack lets a cost pass when mana falls just short of it, e.g. mana 2.96
			// against cost 3 gives 3.01 >= 3.
			double manaWithEpsilon = ic.player.mana.value + 0.05;
			bool haveMana = manaWithEpsilon >= ability.manaCost.value;
			if(!haveMana)
			{
				// The NotEnoughMana prompt is yielded only while the root's mana tutorial flag is
				// unset; the activation stops either way.
				if(!ic.root.manaTutorialShown)
					yield return new NotEnoughMana();
				ic.root.logger.Log("no mana. stop activate ability");
				yield break;
			}
			// Also rejects an ability whose isLocked flag is set.
			if(ability.manaCost.value > ic.player.mana.value + 0.05 || ability.isLocked.value)
			{
				ic.root.logger.Log("What are you, gay? " + abilHash + ", " + (ic.player.mana.value - ability.manaCost.value) + ", " + ability.isLocked.value);
				yield break;
			}
			yield return new SpendMana(ability.manaCost.value);
			ic.abilityController.AbilityPreActivate(ability);
			if(!ability.effects.Any(eff => eff.makesBroken))
			{
				if (ability.playDefaultSound)
					ability.PlayDefaultSound ();
				yield return new ActionProcess(ability.Push(), ic);
			}
			ic.abilityController.AbilityPostActivate(ability);
			ic.abilitySuccesfullyUsed.Send(ability);
		}

		public string GetId()
		{
			var prot = GameData.GetAbillity(abilHash);
			return prot.id;
		}

		public override bool sequential
		{
			get
			{
				return true;
			}
		}

		public override bool timeBlocking
		{
			get
			{
				return true;
			}
		}
	}
}
