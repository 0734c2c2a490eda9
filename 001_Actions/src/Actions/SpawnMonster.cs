/*
 * Places a monster in the enemy row, built from monster information or from an existing unit. A
 * position of -1 means the first free slot, and if no slot is free nothing spawns. After spawning,
 * the optional processor may adjust the unit, then the post delay is waited. SpawnWithoutDelay
 * places and processes the same way but yields nothing at all.
 */
using System.Collections;

namespace Actions
{
	public class SpawnMonster : BattleAction
	{
		public MonsterInformation mi;
		public Unit enemy;
		public int desiredPosition;
		public bool add;
		public float PostDelay;
		public System.Action<Unit> processor;

		public SpawnMonster(MonsterInformation info, int pos = -1, bool additional = false, System.Action<Unit> proc = null, float _postDelay = 0.5f)
		{
			mi = info;
			desiredPosition = pos;
			add = additional;
			processor = proc;
			PostDelay = _postDelay;
		}

		public SpawnMonster(Unit _enemy, int pos = -1, bool additional = false, System.Action<Unit> proc = null, float _postDelay = 0.5f)
		{
			enemy = _enemy;
			desiredPosition = pos;
			add = additional;
			processor = proc;
			PostDelay = _postDelay;
		}

		public override IEnumerator ApplyCoro(InstanceController ic)
		{
			var pos = desiredPosition != -1 ? desiredPosition : ic.enemies.FreeSlot();
			if (pos == -1)
			{
				yield break;
			}
			Unit e = mi != null ? ic.enemies.Spawn(mi, pos, add) : ic.enemies.Spawn(enemy, pos, add);
			yield return null;
			if (e != null && processor != null)
			{
				processor(e);
				ic.root.logger.Log("HP: " + e.maxHp.baseValue, true);
			}
			// A boss that has an appear forces a 2.5 second delay; this overwrites PostDelay on
			// the action itself.
			if (e != null && e.mi.monsterType == MonsterType.Boss && !e.mi.withoutAppear)
			{
				PostDelay = 2.5f;
			}
			// Only a positive PostDelay waits; zero or below skips the wait.
			if(PostDelay >= float.Epsilon)
				yield return ic.view.GetWait(PostDelay);
		}

		public override bool beforeBattle
		{
			get
			{
				return true;
			}
		}
	}

	public class SpawnWithoutDelay : SpawnMonster
	{
		public SpawnWithoutDelay(MonsterInformation info, int pos = -1, bool additional = false, System.Action<Unit> proc = null, float _postDelay = 0.5f)
			: base(info, pos, additional, proc, _postDelay)
		{
		}

		public SpawnWithoutDelay(Unit _enemy, int pos = -1, bool additional = false, System.Action<Unit> proc = null, float _postDelay = 0.5f)
			: base(_enemy, pos, additional, proc, _postDelay)
		{
		}

		public override IEnumerator ApplyCoro(InstanceController ic)
		{
			var pos = desiredPosition != -1 ? desiredPosition : ic.enemies.FreeSlot();
			if (pos == -1)
			{
				yield break;
			}
			Unit e = mi != null ? ic.enemies.Spawn(mi, pos, add) : ic.enemies.Spawn(enemy, pos, add);
			if (e != null && processor != null)
			{
				processor(e);
			}
		}
	}
}
