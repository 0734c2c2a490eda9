/*
 * Sets the player's mana to a fixed value, replacing it rather than adding to it.
 */
namespace Actions
{
	public class SetMana : InstantAction
	{
		float mana;

		public SetMana(float _mana)
		{
			mana = _mana;
		}

		public override void Apply(InstanceController ic)
		{
			ic.player.mana.value = mana;
		}
	}
}
