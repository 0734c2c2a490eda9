/*
 * Swaps the enemies in two slots, passing the causing ability on as the swap source.
 */
namespace Actions
{
	public class SwapTwoAction : InstantAction
	{
		public int slot1;
		public int slot2;
		public BaseAbility source;

		public override void Apply(InstanceController ic)
		{
			ic.enemies.Swap(slot1, slot2, source: source);
		}

		public override bool sequential
		{
			get
			{
				return true;
			}
		}
	}
}
