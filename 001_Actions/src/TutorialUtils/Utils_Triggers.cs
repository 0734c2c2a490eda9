/*
 * Combat tutorial triggers and small tutorial actions. Each trigger's Spread subscribes to battle
 * action streams on carrier or root and stores the subscription in collect. When its condition is
 * met it runs Activate or pushes a Cutscene command, and many then call ToSleep so they fire only
 * once. Bubble triggers show a named cutscene's step texts as short-lived bubbles instead. "Battle
 * start" is taken to be the first action on actionDone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MsgPack.Serialization;

namespace TutorialUtils
{

[Serializable]
public partial class NewEnemyAbilityEncounter : CombatTriggerCutscene
{
	[AbilityAttrib(1)]
	[MessagePackMember(1)]
	public List<string> abilIds = new List<string>();
	
	public NewEnemyAbilityEncounter()
	{
	}
	
	public override void Spread()
	{
		BaseSpread();
		// For each alive enemy, waits for EndUnitSpawn and checks whether that enemy has any
		// ability or passive listed in abilIds.
		collect = carrier.enemies.aliveEnemies.ProcessEach(delegate(Unit val)
		{
			collect = root.ActionsOfTypeDone<Actions.EndUnitSpawn>().Listen(delegate
			{
				bool flag = val.abilities.Any((EnemyAbility a) => this.abilIds.Contains(a.id)) || val.passives.Any((EnemyEffect p) => this.abilIds.Contains(p.id));
				if (flag)
				{
					// Time is stopped while the monster info shows; the returned handle is
					// disposed when a ShowMonsterInfo action completes, which restarts time.
					IDisposable dispTime = this.root.stopTime.Affect(this.carrier, true);
					// Pending ShowMonsterInfo commands are dropped first so only this one stays
					// queued.
					this.root.commandsQueue.RemoveAll((BattleAction action) => action is Actions.ShowMonsterInfo);
					this.root.PushCommand(new Actions.ShowMonsterInfo(val, this.animationId.First<string>(), this.abilIds), true, false, true);
					root.actionDone.Where((BattleAction action) => action is Actions.ShowMonsterInfo).Once().Listen(delegate
						{
							dispTime.Dispose();
						});
					this.ToSleep();
				}
			});
		}, delegate
		{
		});
	}
}
	
[Serializable]
public partial class PlayAbilityPreview : AnimationCustomAction
{
	[AbilityAttrib(1)]
	[MessagePackMember(1)]
	public string abilId = string.Empty;
	
	public PlayAbilityPreview()
	{
	}
	
	public override void Activate(InstanceController ic)
	{
		base.Activate(ic);
		// Finds the first alive enemy that has abilId as an ability or a passive; unit is null
		// when none does.
		Unit unit = ic.enemies.aliveEnemies.FirstOrDefault((Unit e) =>
			e.abilities.Any((EnemyAbility a) => a.id == this.abilId) || e.passives.Any((EnemyEffect p) => p.id == this.abilId));
		ic.whatevewExecuter.Execute(EnemyAbilityPlayer.Play(abilId, unit, ic), null);
	}
}

[Serializable]
public partial class InterceptDeath : CombatTriggerCutscene
{
	[AbilityAttrib(1)]
	[MessagePackMember(1)]
	public string id = string.Empty;
	private string animToPlay = string.Empty;
	
	public InterceptDeath()
	{
	}
	
	public override void Spread()
	{
		base.Spread();
		// Fires on the first SpawnMonster whose monster id equals id, or on any spawn when id is
		// empty, then sleeps.
		collect = carrier.actionDone.Listen(delegate(BattleAction val)
		{
			if (val is Actions.SpawnMonster)
			{
				Actions.SpawnMonster act = val as Actions.SpawnMonster;
				if (act.mi.id == this.id || string.IsNullOrEmpty(this.id))
				{
					this.animToPlay = this.animationId.First();
					this.carrier.PushCommand(new Actions.Cutscene(this.animationId.First(), false), false, false, false);
					this.ToSleep();
				}
			}
		});
	}
}

[Serializable]
public partial class MeleeStrikes : CombatTriggerCutscene
{
	[AbilityAttrib(1)]
	[MessagePackMember(1)]
	public int strikeCount;
	
	public MeleeStrikes()
	{
	}
	
	public override void Spread()
	{
		base.Spread();
		// Counts WeaponAttack actions and runs Activate once when the count reaches strikeCount.
		// For example, with strikeCount 3 it fires on the third attack.
		collect = carrier.actionDone.Where((BattleAction val) => val is Actions.WeaponAttack).Accumulate(0, (int i, BattleAction action) => i + 1).WhenOnce((int i) => i >= strikeCount).Listen(delegate
		{
			root.actionExecuter.Execute(Activate());
		});
	}
}

[Serializable]
public partial class Start : CombatTriggerCutscene
{
	
	public Start()
	{
	}
	
	public override void Spread()
	{
		base.Spread();
		// Runs Activate on the first action of the battle.
		collect = carrier.actionDone.FirstOnly().Listen(delegate
		{
			root.actionExecuter.Execute(Activate());
		});
	}
}

public partial class BubbleBase : CombatTrigger
{
	[AbilityAttrib(0)]
	[MessagePackMember(0)]
	public string id;
	[AbilityAttrib(1)]
	[MessagePackMember(1)]
	public float timeToShow = 5f;
	
	public BubbleBase()
	{
	}

	protected void ShowBubble()
	{
		GameController.instance.menuProducer.Execute(Popups());
	}
		
	/// <summary>
	/// Looks up the cutscene named id; First throws if no cutscene has that name. Each step's text
	/// is shown as a bubble for timeToShow seconds, one after another.
	/// </summary>
	IEnumerator Popups()
	{
		CutsceneDescription descr = root.root.gameData.cutscenes.First(val => val.name == id);
		foreach (var step in descr.steps)
		{
			yield return new CoroProcess(root.hud.bubbleController.ShowTransiently(step.text, timeToShow, step.textboxOnTop), this);
		}
	}
}
		
[Serializable]
public partial class Bubble : BubbleTimer
{
	
	public Bubble()
	{
	}
}
		
[Serializable]
public partial class BubbleTimer : BubbleBase
{
	[AbilityAttrib(2)]
	[MessagePackMember(2)]
	public float time;
	
	public BubbleTimer()
	{
	}

	public override void Spread()
	{
		base.Spread();
		root.actionExecuter.Execute(Bearutine(), this);
	}

	/// <summary>
	/// Waits for the first battle action, then time seconds of battle time, then shows the bubbles;
	/// Bubble inherits this unchanged.
	/// </summary>
	IEnumerator Bearutine()
	{
		yield return new WaitForStreamEvent(carrier.actionDone.FirstOnly());
		yield return new BattleWait(time);
		ShowBubble();
	}
}

[Serializable]
public partial class BubbleMeleeStrikes : BubbleBase
{
	[AbilityAttrib(2)]
	[MessagePackMember(2)]
	public int strikeCount;
	
	public BubbleMeleeStrikes()
	{
	}

	public override void Spread()
	{
		base.Spread();
		GameController.instance.menuProducer.Execute(Bearutine());
	}

	IEnumerator Bearutine()
	{
		// Skip(strikeCount) and then the first one means the bubbles follow attack number
		// strikeCount + 1; with strikeCount 2 they come on the third attack.
		yield return new WaitForStreamEvent(carrier.actionDone.Where((BattleAction val) => val is Actions.WeaponAttack).Skip(strikeCount).FirstOnly());
		ShowBubble();
	}
}

[Serializable]
public partial class Timer : CombatTriggerCutscene
{
	[AbilityAttrib(1)]
	[MessagePackMember(1)]
	public float time;
	
	public Timer()
	{
	}
	
	public override void Spread()
	{
		base.Spread();
		root.executer.Execute(this.Bearutine(), this);
	}
	
	/// <summary>
	/// Same timing as BubbleTimer, but runs Activate on root.executer.
	/// </summary>
	IEnumerator Bearutine()
	{
		yield return new WaitForStreamEvent(this.carrier.actionDone.FirstOnly());
		yield return new BattleWait(this.time);
		this.root.executer.Execute(this.Activate(), this);
	}
}

[Serializable]
public partial class LooseCountTrigger : CombatTriggerCutscene
{
	[AbilityAttrib(1)]
	[MessagePackMember(1)]
	public float count;
	
	public LooseCountTrigger()
	{
	}
	
	public override void Spread()
	{
		base.Spread();
		// Only takes part on the second or later attempt at a level not yet beaten; otherwise it
		// sleeps at once.
		if (this.root.level.attemptCount >= 2 && !this.root.level.beaten)
		{
			this.root.actionExecuter.Execute(this.Bearutine(), this);
		}
		else
		{
			this.ToSleep();
		}
	}
	
	IEnumerator Bearutine()
	{
		yield return new WaitForStreamEvent(this.carrier.actionDone.FirstOnly());
		this.root.actionExecuter.Execute(this.Activate(), this);
	}
}
		
[Serializable]
public partial class MeleeStrikes2 : CombatTriggerCutscene
{
	[AbilityAttrib(1)]
	[MessagePackMember(1)]
	public int strikeCount;
	[AbilityAttrib(2)]
	[MessagePackMember(2)]
	public string dialog2;
	[AbilityAttrib(3)]
	[MessagePackMember(3)]
	public int strikeCount2;
	
	public MeleeStrikes2()
	{
	}
	
	public override void Spread()
	{
		base.Spread();
		// Two separate counters over the same attacks: reaching strikeCount plays the first
		// cutscene without sleeping, and reaching strikeCount2 plays dialog2 and sleeps. With 2
		// and 5, the cutscenes play on the second and fifth attacks.
		collect = carrier.actionDone.Where((BattleAction val) => val is Actions.WeaponAttack).Accumulate(0, (int i, BattleAction action) => i + 1).WhenOnce((int i) => i >= strikeCount).Listen(delegate
		{
			root.actionExecuter.Execute(Activate());
		});
		collect = carrier.actionDone.Where((BattleAction val) => val is Actions.WeaponAttack).Accumulate(0, (int i, BattleAction action) => i + 1).WhenOnce((int i) => i >= strikeCount2).Listen(delegate
		{
			root.actionExecuter.Execute(Activate2());
		});
	}

	public override IEnumerator Activate()
	{
		this.carrier.PushCommand(new Actions.Cutscene(this.animationId.First(), false), false, false, false);
		yield return null;
	}

	public virtual IEnumerator Activate2()
	{
		this.carrier.PushCommand(new Actions.Cutscene(this.dialog2, false), false, false, false);
		this.ToSleep();
		yield return null;
	}
}

[Serializable]
public partial class CastProgress : CombatTriggerCutscene
{
	[AbilityAttrib(1)]
	[MessagePackMember(1)]
	public float cast = 0.8f;
	
	public CastProgress()
	{
	}
	
	public override void Spread()
	{
		base.Spread();
		collect = carrier.enemies.aliveEnemies.ProcessEach(delegate(Unit val)
		{
			// Watches each alive enemy's charge. Activate runs on every charge update at or above
			// chargeTarget times cast, for example at 8 or more when the target is 10 and cast is
			// 0.8; there is no sleep.
			collect = val.charge.Bind(delegate(float hp)
			{
				if (hp >= val.chargeTarget.value * cast)
				{
					root.actionExecuter.Execute(Activate());
				}
			});
		}, delegate
		{
		});
	}
}

[Serializable]
public partial class BossStun : CombatTriggerCutscene
{
	[AbilityAttrib(1)]
	[MessagePackMember(1)]
	public string animationIdFail;
	
	public BossStun()
	{
	}
	
	public override void Spread()
	{
		base.Spread();
		// Listens on root. Whichever comes first decides the cutscene: a FlashBulb activation
		// plays the success cutscene, and any mob ability plays animationIdFail. The trigger
		// sleeps either way.
		this.collect = this.root.actionDone.Listen(delegate(BattleAction abil)
			{
				if (abil is Actions.ActivateAbility)
				{
					Actions.ActivateAbility act = abil as Actions.ActivateAbility;
					if (act.GetId() == "FlashBulb")
					{
						this.carrier.PushCommand(new Actions.Cutscene(this.animationId.First(), false), false, false, false);
						this.ToSleep();
					}
				}
				else
				{
					if (abil is Actions.MobAbility)
					{
						this.carrier.PushCommand(new Actions.Cutscene(this.animationIdFail, false), false, false, false);
						this.ToSleep();
					}
				}
			});
	}
}
}
