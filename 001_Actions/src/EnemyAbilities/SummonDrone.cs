/*
 * Walks enemy slots 0 to 2 one summon id at a time, skipping the caster's own slot. A slot holding
 * a living unit gets that unit healed to full. Otherwise a monster is spawned that inherits the
 * caster's multipliers and level and glides out from the caster.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EnemyAbilities
{
	[Serializable]
	public class SummonDrone : EnemyAbility
	{
		[AbilityAttrib(1)]
		public int replace;

		[AbilityAttrib(0)]
		public List<string> summonIds = new List<string>();

		/// <summary>
		/// The base restrictions are not applied here; only a missing free slot forbids the cast.
		/// </summary>
		public override bool Forbidden(Unit enemy, InstanceController ic)
		{
			return !enemy.carrier.HasFreeSlot();
		}

		public override IEnumerator Activate(Unit e, InstanceController ic)
		{
			int i = 0;
			foreach (string summon in this.summonIds)
			{
				// E.g. a caster in slot 1 with two ids and slot 0 empty: the first id spawns into
				// slot 0, and the second steps past slot 1 to slot 2 and, if a live unit sits
				// there, heals it.
				if (i == e.position.value)
				{
					i++;
				}
				// Past slot 2 the index becomes -1, and the spawn below runs with it.
				if (i > 2)
				{
					i = -1;
				}
				else
				{
					Unit exist = ic.enemies.Slot(i).value;
					if (exist != null && exist.isAlive)
					{
						float diff = exist.maxHp.value - exist.hp.value;
						if (diff > 0f)
						{
							this.root.view.ApplyEffectToEnemy("get_heal", i, 3f);
							exist.ChangeHp(diff);
							UnitView unitView = this.root.view.FindEnemyNode(exist);
							if (unitView != null)
							{
								unitView.ShowHeal(diff);
							}
						}
						i++;
						continue;
					}
				}
				MonsterInformation monster = string.IsNullOrEmpty(summon) ? ic.enemies.monsterPack.value.RandomForSummon() : Monsters.GetMonster(summon);
				monster = monster.Clone<MonsterInformation>();
				monster.damageMult = e.mi.damageMult;
				monster.hpMult = e.mi.hpMult;
				monster.hpMult = e.mi.hpMult;
				monster.difficulty = this.carrier.mi.difficulty;
				monster.level = e.mi.level;
				monster.summoned = true;
				// Runs after the spawn: the new view starts at the caster's position and tweens
				// back to its own; under a boss caster, the summon dies when the boss falls
				// asleep.
				Action<Unit> act = delegate(Unit unit)
				{
					Transform transform = this.root.view.FindEnemyNode(unit).enemyView.transform;
					Vector3 position = transform.position;
					Vector3 position2 = this.root.view.FindEnemyNode(e).enemyView.transform.position;
					transform.position = position2;
					this.root.whatevewExecuter.Execute(this.MoveTo(transform, position), null);
					if (e.mi.monsterType == MonsterType.Boss)
					{
						unit.collect = e.fellAsleep.Listen(delegate
						{
							this.root.PushCommand(new Actions.EnemyDeath(unit), false, false, false);
						});
					}
				};
				IEnumerator coro = new Actions.SpawnWithoutDelay(monster, (this.replace != 1) ? -1 : i, true, act, 0.5f).ApplyCoro(ic);
				yield return new ActionProcess(coro, ic, false);
				i++;
				yield return new BattleWait(0.1f);
			}
			yield break;
		}

		private IEnumerator MoveTo(Transform unitTransform, Vector3 toPosition)
		{
			unitTransform.DOKill(false);
			unitTransform.DOMove(toPosition, 0.6f, false);
			int currentLayer = unitTransform.gameObject.layer;
			unitTransform.gameObject.SetLayerRecursively(21);
			yield return new BattleWait(0.6f);
			unitTransform.gameObject.SetLayerRecursively(currentLayer);
			yield break;
		}
	}
}
