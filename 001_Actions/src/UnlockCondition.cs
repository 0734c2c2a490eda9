/*
 * Checks a player against unlock rules: every listed ability must be available, the unlock marker
 * must be beaten, and the lock marker must not be.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MsgPack.Serialization;

[Serializable]
public class UnlockCondition
{
	[MessagePackMember(0)]
	public List<string> abilities;
	[MessagePackMember(1)]
	public string unlockNode;
	[MessagePackMember(2)]
	public string lockNode;
	public UnlockCondition()
	{
		
	}

	public bool CheckCondition(PrimalBody body)
	{
		// A null ability list skips this check.
		if (abilities != null)
		{
			foreach (var ability in abilities)
			{
				if (body.availableAbilities.FirstOrDefault(val => val.id == ability) == null)
				{
					return false;
				}
			}
		}
		
		// Only beaten markers from all chapters are gathered. An empty unlockNode or lockNode
		// turns that rule off.
		var availableMarkers = body.chapters.SelectMany(c => c.markers).Where(m => m.beaten).Select(m => m.id).ToList();

		if (string.IsNullOrEmpty(unlockNode) == false && availableMarkers.All(m => m != unlockNode))
		{
			return false;
		}
		if (string.IsNullOrEmpty(lockNode) == false && availableMarkers.Any(m => m == lockNode))
		{
			return false;
		}
		return true;
	}
}
