using System;
using System.Collections.Generic;
using System.Linq;

namespace TutorialUtils
{
	/// <summary>
	/// A tutorial trigger of a battle stage: added to the InstanceController's triggers when its
	/// stage starts, it lives in the battle (carrier and root are the InstanceController) and, when
	/// spread, watches the fight for its moment.
	/// </summary>
	[Serializable]
	public class CombatTrigger : Organism<InstanceController, InstanceController>
	{
		/// <summary>
		/// The effects the level loader must load for this trigger.
		/// </summary>
		public virtual IEnumerable<string> RequireEffects()
		{
			return Enumerable.Empty<string>();
		}
	}
}
