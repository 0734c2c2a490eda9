using System;
using MsgPack.Serialization;

namespace TutorialUtils
{
	/// <summary>
	/// A tutorial trigger of the menus: a level's menuTrigger, added to the body's triggers when
	/// the level is left unbeaten. It lives with the body (carrier and root are the PrimalBody) and
	/// plays the cutscene animationId when its moment comes.
	/// </summary>
	[Serializable]
	public class MenuTrigger : Organism<PrimalBody, PrimalBody>
	{
		[AbilityAttrib(0)]
		[MessagePackMember(0)]
		public string animationId = string.Empty;
	}
}
