/*
 * Ends the battle at once by setting the controller's finished flag.
 */
namespace Actions
{
	public class BattleForceExit : InputAction
	{
		public BattleForceExit()
		{
		}

		public override void Apply(InstanceController ic)
		{
			ic.finished.value = true;
		}
	}
}
