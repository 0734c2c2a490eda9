/*
 * Spawns an enemy into a slot, either from a MonsterInformation or from an existing Unit, after an
 * optional check. mi wins when both are set, and any negative slot is passed on as -1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Stats;

namespace Actions
{
    public class SummonToSlot : BattleAction
    {
		public int slot;
		public MonsterInformation mi;
		public Unit enemy;
		public Action<Unit> processor;
        public Func<bool> check;
        public float postDelay = 0.1f;

        public override bool Forbidden (InstanceController ic)
        {
            return false;
        }

		public override IEnumerator ApplyCoro (InstanceController ic)
        {
			if (check != null && !check ())
				yield break;
			if (mi != null)
				yield return new SpawnMonster (mi, slot >= 0 ? slot : -1, true, processor, postDelay);
			else
				yield return new SpawnMonster (enemy, slot >= 0 ? slot : -1, true, processor, postDelay);
        }
    }
}
