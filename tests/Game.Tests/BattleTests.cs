using System;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// The rules the battle rests on, through the game's own classes: hits and their modifiers reaching
/// a unit's hp, an enemy effect applied and expiring, a dot ticking, a unit dying and its death
/// reward. The fixture sets up what a battle needs as the game's boot does (the start's paths and
/// packed design data, the locale, a new player body with its instance controller brought to life),
/// without the menu scene; each test fights on that instance controller with the no-graphics visuals.
/// The fixture sets the game's statics, so these tests must not run beside another boot.
/// </summary>
[Collection("Game")]
public class BattleTests : IClassFixture<BattleTests.Booted>
{
	static PrimalBody body;

	public class Booted
	{
		public Booted()
		{
			body = NewBody("battle-");
			(body.instanceController as IOrganism).Arise(body, body);
		}
	}

	/// <summary>A new player body on the start's paths, packed design data and locale, before its instance controller is brought to life.</summary>
	internal static PrimalBody NewBody(string dataPrefix)
	{
		MainScene.Prepare(Path.Combine(Path.GetTempPath(), dataPrefix + Guid.NewGuid().ToString("N")));
		GameData.instance = GameDataLoader.DeserialzeGameDataObject<GameData>(File.ReadAllText("Assets/Raw/gd.json"));
		LocalizationManager.instance = LocalizationManager.getLocalization("ru_Ru", false);
		var holder = new UnityEngine.GameObject("holder");
		holder.SetActive(false);
		ServerController.instance = holder.AddComponent<ServerController>();
		var newBody = PrimalBody.Create();
		newBody.Init();
		newBody.gameData = GameData.instance;
		return newBody;
	}

	static InstanceController Arena()
	{
		var ic = body.instanceController;
		ic.view = new DummyVisualsManager(ic);
		ic.battleOngoing = true;
		ic.enemies.Clear(true);
		ic.commandsQueue.Clear();
		return ic;
	}

	static Unit Spawn(InstanceController ic)
	{
		var mi = GameData.instance.monsters.First(m => m.type == EnemyType.Monster).Copy();
		mi.forceHp = 100;
		mi.initialHealthPercent = 1;
		mi.level = 0;
		mi.effects.Clear();
		mi.drop = null;
		var unit = ic.enemies.Spawn(mi, 0);
		Assert.Equal(100f, unit.hp.value, 3);
		return unit;
	}

	[Fact]
	public void HitAndItsModifiersReachUnitHp()
	{
		var ic = Arena();
		var unit = Spawn(ic);

		// 10 base x multiplier 2, a guaranteed crit x1.5, halved by the unit's defence stance.
		unit.PushEffect(new DefenceStance { damageReduce = 0.5f }, true);
		ic.ApplyHit(new HitInfo { damage = 10, multiplier = 2, guaranteeCrit = true, critMult = 1.5f }, unit);
		Assert.Equal(85f, unit.hp.value, 3);
		Assert.True(unit.lastHitReceived.critical);

		// A shield soaks damage before hp does.
		unit.Shield(4);
		ic.ApplyHit(new HitInfo { damage = 10 }, unit);
		Assert.Equal(84f, unit.hp.value, 3);
		Assert.Equal(0f, unit.shieldCount.value, 3);
	}

	[Fact]
	public void EnemyEffectIsAppliedAndExpires()
	{
		var ic = Arena();
		var unit = Spawn(ic);

		var stun = ic.NewEnemyEffect<Stun>(1f);
		unit.PushEffect(stun, true);
		Assert.True(unit.HasEffect<Stun>());
		Assert.True(unit.stunned.value);

		ic.PushTime(0.5f);
		Assert.True(unit.stunned.value);
		ic.PushTime(0.6f);
		Assert.False(unit.stunned.value);
		Assert.False(stun.isAlive);
	}

	[Fact]
	public void DotTicksUntilItEnds()
	{
		var ic = Arena();
		var unit = Spawn(ic);

		// 10 damage over 2 seconds of monster time.
		Assert.True(unit.ApplyDot(new DotEffect(), 10, 2, 0, 1));
		ic.PushTime(1f);
		Assert.InRange(unit.hp.value, 94.9f, 95.1f);
		for (var i = 0; i < 10; i++)
			ic.PushTime(0.5f);
		var afterEnd = unit.hp.value;
		Assert.InRange(afterEnd, 89.9f, 92.6f);
		Assert.False(unit.HasEffect<DotEffect>());
		ic.PushTime(1f);
		Assert.Equal(afterEnd, unit.hp.value, 3);
	}

	[Fact]
	public void BleedOnThePlayerHurtsWithoutASourceUnit()
	{
		var ic = Arena();
		var health = ic.player.health.value;

		// A monster's cut leaves a bleed on the squad; its ticks come from no unit, so the ice
		// shell lets them through.
		ic.PushEffect(new IceShell.IceShellEffect { blockPercent = 1, power = 100, duration = 10 });
		ic.PushEffect(new EnemyAbilities.DotPlayerEffect { dotDamage = 5, duration = 10, interval = 1 });
		ic.PushTime(1.5f);
		Assert.True(ic.player.health.value < health);
	}

	[Fact]
	public void DyingUnitIsClearedAndPaysItsReward()
	{
		var ic = Arena();
		var body = ic.root;
		ic.level = body.chapters[0].markers[0];
		ic.levelSteps = new LevelSteps { source = ic.level.GetDesc(), gameMode = GameMode.Campaign };
		ic.collectedRewards = new RewardPack();
		ic.killCount = 0;
		var unit = Spawn(ic);
		unit.mi.drop = new RewardPack();
		unit.mi.drop.items.Add(new RewardExperience { count = 7, isRolled = true });

		ic.ApplyHit(new HitInfo { damage = 1000 }, unit);
		Assert.True(unit.isDead);
		var death = ic.commandsQueue.OfType<Actions.EnemyDeath>().First(d => d.subject == unit);

		var experience = body.experience.value;
		var process = ic.ExecuteAction(death);
		for (var i = 0; i < 100 && !process.finished; i++)
			process.Tick(0.1);

		process.Dispose();
		Assert.True(process.finished);
		Assert.False(unit.isAlive);
		Assert.Null(ic.enemies.front);
		Assert.Equal(1, ic.killCount);
		var paid = ic.collectedRewards.items.OfType<RewardExperience>().Single();
		Assert.Equal(experience + paid.count, body.experience.value);
	}
}
