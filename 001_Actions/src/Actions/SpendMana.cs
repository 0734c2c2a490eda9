/*
 * Subtracts the given amount from the player's mana through ChangeMana and logs the new total.
 */
namespace Actions
{
	public class SpendMana : InstantAction
	{
		float mana;

		public SpendMana(float _mana)
		{
			mana = _mana;
		}

		public override void Apply(InstanceController ic)
		{
			ic.ChangeMana(-mana);
			ic.root.logger.Log("Mana: " + ic.player.mana.value, true);
		}
	}
}
