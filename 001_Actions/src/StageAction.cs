/*
 * Serializable description of one stage step: its type, the pack to provide, the cutscenes around
 * it, combat triggers, and a mana value defaulting to -1.
 */
using System;
using System.Collections.Generic;

	[Serializable]
	public class StageAction {
		public StageActionType type;
		
		public PackProvider packDescription;
		public CutsceneDescription postPackCutscene;
		public CutsceneDescription cutscene;
		public CutsceneDescription afterAppearCutscene;
		
		public List<TutorialUtils.CombatTrigger> triggers = new List<TutorialUtils.CombatTrigger>();

		public float manaOverride = -1;
	}
