/*
 * After a half-second wait, plays the NotEnoughMana cutscene once, tracked by root's
 * manaTutorialShown flag. It skips the cutscene when the flag is set, when no enemies are alive,
 * or when an EnemyDeath is queued.
 */
using System.Collections;
using System.Linq;

namespace Actions
{
	public class NotEnoughMana : SingletonAction
	{
		public override bool tickBlocking { get { return true; } }
		public override bool timeBlocking { get { return true; } }
		public override bool sequential { get { return true; } }
		
		public override IEnumerator ApplyCoro(InstanceController ic)
		{
			yield return new BattleWait(0.5d);
			if (ic.root.manaTutorialShown || ic.enemies.aliveEnemies.Count == 0 || ic.commandsQueue.Any(val => val is EnemyDeath))
				yield break;
	    
			yield return new Cutscene("NotEnoughMana", false);
			ic.root.manaTutorialShown = true;
		}
	}
}
