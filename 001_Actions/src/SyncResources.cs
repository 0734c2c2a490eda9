/*
 * Client-executed message that writes each received resource amount into the primal body's upgrade
 * resources.
 */
using System.Collections.Generic;

public class SyncResources : NetMessage
{
	public Dictionary<CollorType, int> resources = new Dictionary<CollorType, int>();

	public override void ExecuteAutoAtClient()
	{
		foreach(var item in resources)
		{
			// The key is the text Res0 followed by the color's enum name.
			GameController.instance.primalBody.upgradeResources[UpResourceType.Res0.ToString() + item.Key].Value = item.Value;
		}
	}
}
