/// <summary>
/// Sync message asking the body's random map controller to check reload effects.
/// </summary>
public class CheckRandomMapReloadEffects : SyncMessage
{
	public override void Do(PrimalBody body)
	{
		body.randomMapController.CheckRandomMapReloadEffects();
	}
}
