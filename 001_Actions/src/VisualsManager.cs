/*
 * Drives the battle screen's visuals: enemy views and status bars drawn from fixed pools, the
 * player's arms, hit and status effects, the camera, fades, dialogue and speech bubbles. It also
 * provides a small window base that reports a button result. In Awake, VisualsManager registers
 * itself as the static instance and wires reactive streams: arm visibility and waiting state drive
 * the arms animator, and hits on the front enemy spawn claw slashes. Update ticks its own executer
 * and the cooldown timers that those streams and the immune text read. Most ApplyEffect methods
 * forward to the effect controller and return the view's proxy, while coroutine methods yield
 * processes for an executer to run.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using System;
using UniRx;

public class VisualsManager : InstanceBehaviour, IVisualsManager
{
	#region instance
	/// <summary>
	/// Holds a dummy implementation until Awake replaces it with this component, so calls made
	/// through instance before then reach DummyVisualsManager.
	/// </summary>
	public static IVisualsManager instance = new DummyVisualsManager();
	#endregion

	/// <summary>
	/// Pool of enemy views. A view whose actualEnemy is null counts as free, which is how
	/// ShowMonster finds one through FindEnemyNode(null).
	/// </summary>
	public List<UnitView> enemyNodePool = new List<UnitView>();
	/// <summary>
	/// Pool of status bars, matched to units by FindEnemyUI. A bar whose enemy is null counts as
	/// free.
	/// </summary>
	public List<EnemyStatusBar> enemyStatusPool = new List<EnemyStatusBar>();
	public EffectController effectController;

	public EnemySlotView leftEnemySlot;
	public EnemySlotView centerEnemySlot;
	public EnemySlotView rightEnemySlot;

	public DialogueController dialogues;

	public Animator hitClaws;
	public ArmController leftArm;
	public ArmController rightArm;
	public Animator arms;
	public Death death;
	[AutoReferenceAttribute]
	public FadePanel fadePanel;
	public GameObject enemies;
	[AutoReferenceAttribute("/textBubble*")]
	public SpeechBubble textBubbleComponent;
	public ResourceSpawner resSpawner;
	public Background battleBackground;
	public SpriteRenderer dimBehindMonster;
	public GameObject eliteCamera;
	public GameObject cutsceneCamera;

	/// <summary>
	/// Runs processes started through Execute. It only advances when Update ticks it, so its work
	/// pauses while this component is disabled.
	/// </summary>
	public Executer executer = new Executer();
	/// <summary>
	/// Seconds since the last weapon attack was prepared. Starting at 2 puts the arms into the
	/// waiting state from the first frame, because Update compares it against 1.5.
	/// </summary>
	public float armsWaitCooldown = 2f;
	
	/// <summary>
	/// Seconds left during which ShowImmuneEffect suppresses a repeat. Update counts it down and
	/// clamps it at zero.
	/// </summary>
	public float immuneCooldown = 0; 

	public ConnectionCollector collection = new ConnectionCollector();


	private Tween fadeBehindMonsterTween;
	/// <summary>
	/// Target alpha of the last FadeBehindMonster call, used as the start value of the next tween.
	/// </summary>
	private float fadeBehindMonsterCurrent = 0;

	bool handsVisible = true;

	public void Update()
	{
		executer.Tick(Time.deltaTime);

		// The value can dip slightly below zero for one frame before the else branch sets it to
		// exactly 0. For example, 0.01 minus a 0.016 delta gives -0.006 on one frame and 0 on the
		// next.
		if (immuneCooldown > 0)
			immuneCooldown -= Time.deltaTime;
		else
			immuneCooldown = 0;

		// Example: a weapon attack resets this to 0, and after 1.5 s without another attack
		// armsWaiting turns true and the arms binding switches to the wait trigger.
		armsWaitCooldown += Time.deltaTime;
		ic.armsWaiting.value = armsWaitCooldown > 1.5f; 
	}

	public VisualsManager Actual()
	{
		return this;
	}

	public void Awake()
	{
		instance = this;

		// Flattens the current body into a stream of (visible, waiting) pairs, so a change to
		// either flag on the body's instance controller yields a new pair.
		var anims = gameController.reactiveBody
			.SelectMany(body => body.instanceController.armsAreVisible, (body, visible) => new { body, visible })
			.SelectMany(a => a.body.instanceController.armsWaiting, (a, waiting) => new { visible = a.visible, waiting = waiting });

		collection.add = anims.Bind(hands =>
		{
			// All three triggers are cleared before one is set, so triggers from earlier pairs
			// that the animator has not yet consumed cannot fire after the newest state.
			arms.ResetTrigger("hide");
			arms.ResetTrigger("appear");
			arms.ResetTrigger("wait");
			// Hidden takes priority over waiting: a pair with visible false always hides the arms,
			// and waiting only chooses wait over appear while the arms are visible.
			if (!hands.visible)
				arms.SetTrigger("hide");
			else if(hands.waiting)
				arms.SetTrigger("wait");
			else
				arms.SetTrigger("appear");
		});

		// Local stream that funnels hits from whatever unit sits in the front slot into the single
		// claw-effect listener below.
		var hit = new Stream<HitResult>();
		// Runs for each body the reactive body stream yields, adding that body's subscriptions to
		// the collector it is given.
		collection.add = gameController.reactiveBody.WhateverBind((body, collector) =>
		{
			// Skips an empty front slot and switches to the hitReceived stream of each unit that
			// enters the slot.
			collector.add = ic.enemies.frontSlot.AsStream()
				.Where(e=>e!=null)
				.SelectMany(e=>e.hitReceived, (e,h)=>h)
				.Listen(result=>hit.Send(result));
			collector.add = body.instanceController.actionPrepare
				.Listen(val =>
				{
					// Only weapon attacks reset the arms timer; other prepared actions leave it
					// running.
					if (val is Actions.WeaponAttack)
						armsWaitCooldown = 0;
				});
		});

		collection.add = hit.Listen(hitInfo =>
		{
			// Only weapon hits that have a strike direction get a slash; hits with direction None
			// or non-weapon damage are ignored.
			if (hitInfo.info.direction != BearStrikeAnimationType.None && hitInfo.info.sourceDamage == sourceHitDamage.weapon)
			{
				VisualEffectView claw = effectController.ApplyEffectToScreen("slash", 0.5f);
				// The range yields a value between -2.2 and -1.3, and a Right strike flips it to
				// between 1.3 and 2.2, placing the slash on that side.
				float xOffset = UnityEngine.Random.Range(-1.3f, -2.2f) * (hitInfo.info.direction == BearStrikeAnimationType.Right ? -1 : 1);
				float yOffset = UnityEngine.Random.Range(-0.6f, 0.6f);
				claw.transform.localScale = new Vector3(2, 2, 1);
				// The y offset is raised by 3.5, and z is fixed at 4.5 in the effect's local
				// space.
				claw.transform.localPosition = new Vector3(xOffset, yOffset + 3.5f, 4.5f);
				// A direction whose underlying value is 0 takes an angle from the 80 to 130 range;
				// any other direction takes one from -20 to 30.
				claw.transform.rotation = UnityEngine.Quaternion.Euler(0, 0, (int)hitInfo.info.direction == 0 ? UnityEngine.Random.Range(130, 80) : UnityEngine.Random.Range(-20, 30));
			}
		});
	}

	public void PrepareForFight(InstanceController ic)
	{
		// The elite camera turns on for champion markers and champion arena locations and off
		// otherwise, so each call also resets it for ordinary fights.
		eliteCamera.SetActive(ic.level.GetDesc().type == MarkerType.Champion || ic.level.GetDesc().locationType == LocationType.ChampionArena);
	}

	public IProcess GetWait(float seconds)
	{
		return new BattleWait(seconds);
	}

	public void ShowDeath(bool state)
	{
		// Showing death hides the whole HUD and the arms, and hiding it restores both. The dim
		// state is set to the same value in either case.
		mainHud.ShowUI(state ? UIVisibilityState.all : UIVisibilityState.none);
		ic.armsAreVisible.value = !state;
		MainMenu.inst.dimState.value = new DimState(0.5f,0.2f,-1,true);
		if (state)
		{
			ShakeCamera(2f);
		}
		death.Show(state);
	}

	public IEmptyStream TapStream()
	{
        return inputController.anyTouch;
	}

	public IDisposable ShowStun(Unit e)
	{
		// The stun stays on until the returned disposable is disposed.
		var node = FindEnemyNode(e);

		node.SetStun(true);
		return Disposable.Create(()=>node.SetStun(false));
	}

	public float ShowMeleeAttack(BearStrikeAnimationType animType)
	{
		return ShowMeleeAttackAnim(animType);
	}

	public IDisposable ShowFrost(Unit e)
	{
		var node = FindEnemyNode(e);
		node.SetFreeze(true, true);
		return Disposable.Create(() =>
		{
			if(node!=null)
				node.SetFreeze(false, true);
		});
	}

	public List<UnitView> GetEnemyNodes()
	{
		return effectController.enemyNodes;
	}

	public EnemySlotView GetEnemySlot(int position)
	{
		// Positions map 0 to center, 1 to right and 2 to left; any other value returns null.
		switch(position)
		{
			case 2: return leftEnemySlot;
			case 0: return centerEnemySlot;
			case 1: return rightEnemySlot;
			default: return null;
		}
	}

	public UnitView GetEnemyNode(Unit e)
	{
		return effectController.GetEnemyView(e);
	}

	public UnitView GetEnemyNode(int index)
	{
		return effectController.GetEnemyView(index);
	}

	public IDisposable ShowMonster(Unit enemy)
	{
		// Passing null finds the first view with no enemy, which is a free one. The same trick
		// picks a free status bar below.
		var node = FindEnemyNode(null);
		node.Show(enemy);
		// Only this enemy's critical hits drive the flicker.
		var critDisp = ShowEnemyFlicker(node, enemy.hitReceived.Where(val => val.critical));

		var hp = FindEnemyUI((Unit)null);
		hp.ShowMonster(enemy);

		// Disposal clears the status bar and stops the flicker but leaves the view showing the
		// enemy; ClearMonsters is what recycles views.
		return Disposable.Create(() =>
		{
			hp.Clear();
			critDisp.Dispose();
		});
	}

	/// <summary>
	/// Scans the pool by reference and returns the first match, or null when nothing matches.
	/// </summary>
	public UnitView FindEnemyNode(Unit e)
	{
		foreach(var node in enemyNodePool)
			if (node.actualEnemy == e)
				return node;
		return null;
	}

	public EnemyStatusBar FindEnemyUI(Unit e)
	{
		foreach(var node in enemyStatusPool)
			if(node.enemy == e)
				return node;
		return null;
	}

	/// <summary>
	/// Matches by the unit's current position value and skips free bars, so a unit that moved is
	/// found under its new position.
	/// </summary>
	public EnemyStatusBar FindEnemyUI(int pos)
	{
		foreach (var node in enemyStatusPool)
			if (node.enemy != null && node.enemy.position.value == pos)
				return node;
		return null;
	}

	#region Coroutines
	public IEnumerator BasicFade(float duration, float original, float target, Action<float> act)
	{
		yield return new ChronoLerp(duration, original, target, act);
	}

	public IEnumerator Pulse(float from, float to, float waveLength, Action<float> act)
	{
		yield return new InfinitePulse(from, to, waveLength, act);
	}

	public IEnumerator<IProcess> ShowEnemyPostAttack(Unit e, EnemyAbility abil)
	{
		yield return GetWait(0.5f);
		// After half a second the camera zooms to 8.6 over 0.15 s. The unit and ability arguments
		// are not read.
		cameraController.SetZoom(8.6f, 0.15f, 0, 0);
	}

	public void ShowEnemyCastPrepare(Unit e)
	{
		var node = FindEnemyNode(e);
		if(node != null)
			node.PrepareAnimation();
	}

	public void ShowEnemyCast(Unit e)
	{
		var node = FindEnemyNode(e);
		if(node != null)
			node.AttackAnimation();
	}

	public void SendEnemyTrigger(Unit e, string trigger)
	{
		var node = FindEnemyNode(e);
		if (node != null)
			node.enemyView.SendTrigger(trigger);
	}

	/// <summary>
	/// Timeline: wait 0.15 s, play the prepare animation, wait 0.15 s, play the attack animation,
	/// then wait the ability's own delay before its icon blinks. Example: with a delay of 0.4 the
	/// blink comes 0.7 s after the start, plus 0.5 s more in a cutscene before the dim returns.
	/// </summary>
	public IEnumerator<IProcess> ShowEnemyAttack(Unit e, EnemyAbility abil, bool duringCutscene = false)
	{
		// In a cutscene the dim drops to 0 during the attack. It goes back to 0.5 afterwards
		// unless the ability is a heal, in which case it stays at 0.
		if(duringCutscene)
			MainMenu.inst.dimState.value = new DimState(0f, 0.2f, -1, true);

		yield return new BattleWait(0.15);
		ShowEnemyCastPrepare(e);
		yield return new BattleWait(0.15);
		ShowEnemyCast(e);
		yield return new BattleWait(abil.delay);

		// The unit must have a status bar at this point, because the result is used without a null
		// check.
		var status = FindEnemyUI(e);
		status.BlinkAbility(abil);

		if (duringCutscene && !(abil is EnemyAbilities.Heal))
		{
			yield return GetWait(0.5f);
			MainMenu.inst.dimState.value = new DimState(0.5f, 0.2f, -1, true);
		}

		if (abil.shout)
			status.Sayit(abil.name, Color.cyan);
	}

	public void SayIt(Unit e, string phrase)
	{
		var status = FindEnemyUI(e);
		if (status != null)
			status.Sayit(phrase, Color.cyan);
	}

	public BattleCardView GetCardView(BaseAbility card)
	{
		return GetCardView(card.id);
	}

	/// <summary>
	/// Waits delay seconds through a BattleWait, then fires the trigger.
	/// </summary>
	public IEnumerator PlayAnimationDleayed(Animator anim, string name, float delay)
	{
		yield return new BattleWait(delay);
		anim.SetTrigger(name);
	}

	#endregion

	public Vector3 MainHudToWordSpace(RectTransform rect)
	{
		// Returns the rect's world position relative to the canvas origin, with no scaling or
		// camera projection applied.
		RectTransform CanvasRect = mainHud.parentCanvas.GetComponent<RectTransform>();
		Vector3 position = rect.position - CanvasRect.transform.position;
		
		return position;
	}

	public void ShowEnemySquad(bool state)
	{
		enemies.SetActive(state);
	}

	/// <summary>
	/// Each critical hit starts a 0.3 s fade of the material's critAmount from 1 to 0, run against
	/// the node's enemy. proc keeps only the latest fade, so disposal stops that one, forces
	/// critAmount to 0 and stops listening.
	/// </summary>
	public IDisposable ShowEnemyFlicker(UnitView node, IEmptyStream crit)
	{
		IProcessExecution proc = null;
		Material material = null;
		// The material is captured once. If the view has none, crits still start fades, but those
		// fades write nothing.
		if (node.enemyView != null && node.enemyView.material != null)
			material = node.enemyView.material;
		var critConnection = crit.Listen(() =>
		{
			proc = gameController.deprecatedProducer.Execute(BasicFade(0.3f, 1f, 0f, val =>
			{
				if(material != null)
					material.SetFloat("critAmount", val);
			}), node.actualEnemy);
		});

		return Disposable.Create(() =>
		{
			if (proc!=null)
			{
				proc.Stop();
			}

			if (material != null)
				material.SetFloat("critAmount", 0f);
			critConnection.Dispose();
		});
	}

	public float ShowMeleeAttackAnim(BearStrikeAnimationType animType)
	{
		if (animType == BearStrikeAnimationType.Left)
			leftArm.HitAnimation();
		if (animType == BearStrikeAnimationType.Right)
			rightArm.HitAnimation();
		// Returns a fixed 0.05 for every type, including types that play no arm animation.
		return 0.05f;
	}

	public IEnumerator<IProcess> ShowArmsCoro(bool show)
	{
        // Setting the flag drives the arms animator through the binding in Awake, and the 0.3 s
        // wait lets that animation start before the caller continues.
        ic.armsAreVisible.value = show;
        yield return GetWait(0.3f);
    }

	public void ChangeWeaponModels(string modelName)
	{
		leftArm.ChangeWeapon(modelName);
		rightArm.ChangeWeapon(modelName);
	}

	public void ShakeCamera(float amount)
	{
		cameraController.Shake(amount);
	}

	public void SnowballAnimation(int slot)
	{
        // Each array holds one entry per slot, so slot must be 0, 1 or 2.
        Vector3[] rots = new Vector3[] { new Vector3(0, 0, 0), new Vector3(14.331f, -0.8850001f, -4.251f), new Vector3(18.383f, -1.621f, 0.002f) };
        Vector3[] poses = new Vector3[] { new Vector3(-11.96f, 4.49f, 15.9f), new Vector3(-6.87f, 5.19f, 15.9f), new Vector3(-16.70241f, 3.550884f, 8.340675f) };

        VisualEffectView snowball = effectController.ApplyEffectToScreen("snowball", null, false, 0.5f);
        // Passing false keeps the local values set below relative to the squad effect node instead
        // of preserving the world position.
        snowball.transform.SetParent(effectController.squadEffectNode.transform, false);
        snowball.transform.rotation = Quaternion.Euler(rots[slot]);
        snowball.transform.localScale = Vector3.one * 2.5f;
        snowball.transform.localPosition = poses[slot];

        VisualEffectView effect = snowball.GetComponent<VisualEffectView>();
        // The effect is told to die after 2 s on the instance controller's executer, and the die
        // listener then recycles it.
        ic.executer.Delay(() => effect.EffectViewProxy.die.Send(), 2f);
        effect.EffectViewProxy.die.Listen(()=>snowball.Recycle());
    }

	public IEffectViewProxy ApplyEffectToEnemy(string name, int slot, float lifetime)
	{
		// Any exception from the effect controller is logged by message only and turned into a
		// null result.
		try
		{
			VisualEffectView view = effectController.ApplyEffectToEnemy(name, slot, lifetime);

			return view!=null? view.EffectViewProxy : null;
		}
		catch (Exception ex)
		{
			GameController.instance.primalBody.logger.Log(ex.Message);
		}

		return null;
	}

	public IEffectViewProxy ApplyEffectToEnemy(string name, int slot, IOrganism liver, float addLifeTime = 0f)
	{
		// Same handling as above: exceptions are logged by message and yield null.
		try
		{
			var view = effectController.ApplyEffectToEnemy(name, slot, liver, addLifeTime);
			return view != null ? view.EffectViewProxy : null;
		}
		catch (Exception ex)
		{
			GameController.instance.primalBody.logger.Log(ex.Message);
		}

		return null;
	}

	public IEffectViewProxy ApplyEffectToEnemyNode(string name, int slot, int nodeIdx, float lifeTime = 0.5f)
	{
		return effectController.ApplyEffectToEnemyNode(name, slot, nodeIdx, lifeTime).EffectViewProxy;
	}

	public IEffectViewProxy ApplyEffectToEnemyNode(string name, int slot, int nodeIdx, IOrganism liver, float addLifeTime = 0f)
	{
		var effect = effectController.ApplyEffectToEnemyNode(name, slot, nodeIdx, liver, addLifeTime);
		return effect!=null? effect.EffectViewProxy : null;
	}

	public IEffectViewProxy ApplyEffectToSlot(string name, int slot, IOrganism liver, float recycleDelay = 0)
	{
		return effectController.ApplyEffectToSlot(name, slot, liver, recycleDelay).EffectViewProxy;
	}

	public IEffectViewProxy ApplyEffectToSlot(string name, int slot, bool ui, float lifetime, float delay = 0)
	{
		return effectController.ApplyEffectToSlot(name, slot, ui, lifetime, delay).EffectViewProxy;
	}

	public IEffectViewProxy ApplyEffectToSquad(string name, float lifetime, string trigget = "null")
	{
		var view = effectController.ApplyEffectToScreen(name, lifetime);
		// The string "null" is the no-trigger default. Any other value replaces the appear trigger
		// with the given one.
		if(trigget != "null")
		{
			view.animator.ResetTrigger("appear");
			view.animator.SetTrigger(trigget);
		}
		return view.EffectViewProxy;
	}

	public IEffectViewProxy ApplyEffectToSquad(string name, IOrganism liver, bool exclusive = false, float recycleDelay = 0.5f)
	{
		return effectController.ApplyEffectToScreen(name, liver, exclusive, recycleDelay).EffectViewProxy;
	}

	public IEffectViewProxy ApplyEffectToCard(string name, string id, ILiving living, float recycleDelay = 0)
	{
		return effectController.ApplyEffectToCard(name, id, living, recycleDelay).EffectViewProxy;
	}

	public IEffectViewProxy ApplyEffectToCard(string name, string id, float lifetTime, float recycleDelay = 0)
	{
		return effectController.ApplyEffectToCard(name, id, lifetTime, recycleDelay).EffectViewProxy;
	}

	public IEffectViewProxy ApplyEffectToPlayerHp(string name, float lifetTime, float recycleDelay = 0)
	{
		return effectController.ApplyEffectToPlayerHp(name, lifetTime, recycleDelay).EffectViewProxy;
	}

	public IEffectViewProxy ApplyEffectToPetCardIntro(string name, int index, float lifetTime, float recycleDelay = 0)
	{
		return effectController.ApplyEffectToPetCardIntro(name, index, lifetTime, recycleDelay).EffectViewProxy;
	}

	public IEffectViewProxy ApplyEffectToEnemyChargeBar(string name, int index, IOrganism liver, bool cutscene, float recycleDelay=0)
	{
		return effectController.ApplyEffectToEnemyChargeBar(name, index, liver, cutscene, recycleDelay).EffectViewProxy;
	}

	public IEffectViewProxy ApplyEffectToEnemyChargeBar(string name, int index, float lifetTime, bool cutscene = false, float recycleDelay = 0)
	{
		return effectController.ApplyEffectToEnemyChargeBar(name, index, lifetTime, cutscene, recycleDelay).EffectViewProxy;
	}

	public void SetLocation(string id)
	{
		// The id argument is not used here.
		battleBackground.SetLocation();
	}

	public IEnumerator PlayDialogue(CutsceneDescription scene)
	{
		return dialogues.Play(scene);
	}

	public IEnumerator PlayDialogue(string scene, bool keepDim = false)
	{
		return dialogues.Play(scene, keepDim);
	}

	public IEnumerator PlayDialogue(string scene)
	{
		return dialogues.Play(scene);
	}

	public IProcessExecution Execute(IEnumerator proc, ILivingState organizm = null)
	{
		return executer.Execute(proc, organizm);
	}

	public void SpawnResource(RewardPack pack, int slot)
	{
		// Spawning runs on the instance controller's whatevewExecuter rather than on this
		// component's executer, with no living state attached.
		ic.whatevewExecuter.Execute(resSpawner.Spawn(pack, slot), null);
	}

	public void SetCamera(CameraState state, float duration)
	{
		cameraController.SetState(state, duration);
	}

	public void CameraKillTweens()
	{
		cameraController.KillTweens();
	}

	public void ClearMonsters()
	{
		foreach(var node in enemyNodePool)
			node.Recycle();
		foreach (var status in enemyStatusPool)
			status.Clear();
	}

	public void DisableEffects()
	{
		foreach(var node in enemyNodePool)
		{
			// Deactivates the effect objects under every enemy view, under the squad node, and
			// under the three enemy slots.
			node.effectNode.GetComponentsInChildren<VisualEffectView>().ForEach(val => val.gameObject.SetActive(false));
		}
		effectController.squadEffectNode.GetComponentsInChildren<EffectController>().ForEach(val => val.gameObject.SetActive(false));
		// Loops over 0 to 2, which GetEnemySlot maps to center, right and left.
		for (var i = 0; i < 3; i++)
		{
			GetEnemySlot(i).effectNode.GetComponentsInChildren<VisualEffectView>().ForEach(val => val.gameObject.SetActive(false));
		}
	}

	public void ShowPlayerHit(int position)
	{
		// Position 0 puts the claws at x 0, position 1 at x 7, and any other value at x -6.
		hitClaws.transform.localPosition = new Vector3(position == 0 ? 0 : position == 1 ? 7 : -6, 0, 3);
		hitClaws.SetTrigger("Hit");
	}

	public void ShakeEnemy(Unit u)
	{
		FindEnemyNode(u).Shake();
	}

	public void FreezeEnemy(Unit u, bool state, bool icy = true)
	{
		if (u == null)
			return;
		// Null units are ignored; any other unit must have a view in the pool.
		FindEnemyNode(u).SetFreeze(state, icy);
	}

	public RisingText ShowRisingText(string text, int position, Color color, float scale, float lifeTime = 0, float delay=0)
	{
		// Example: scale 1.5 draws the text at one and a half times its size, at a random offset
		// within 130 by 70 of the slot anchor, with a half-second shake on the inner rect.
		var view = effectController.ApplyEffectToSlot("damage", position, true, lifeTime, delay);
		var rt = view.GetComponent<RisingText>();
		rt.Adjust(text);
		rt.textView.color = color;
		rt.rect.anchoredPosition = new Vector2(UnityEngine.Random.Range(-130, 130), UnityEngine.Random.Range(-70, 70));
		rt.innerRect.DOShakeAnchorPos(0.5f, new Vector2(35, 35), 10, 90, false);
		rt.innerRect.localScale = new Vector3(scale, scale, 1);
		return rt;
	}

	public void ShowResistEffect(CollorType color, float scale, int position, float delay = 0)
	{
		// Lifetime is 0.3 plus the delay; for example, a delay of 0.2 gives a lifetime of 0.5.
		var view = effectController.ApplyEffectToSlot("resist", position, true, 0.3f + delay, delay);
		var text = view.GetComponent<UnityEngine.UI.Text>();
		text.rectTransform.anchoredPosition = new Vector2(UnityEngine.Random.Range(-25, 25), UnityEngine.Random.Range(-50, 50));
		text.rectTransform.localScale = new Vector3(scale, scale, 1);
		Localization.Localize(text, "battle.resist", LocalizationDataType.misc);
		// Colours not listed keep the prefab's text colour.
		switch (color)
		{
			case CollorType.Red:	text.color = new Color(1f, 0.474f, 0f); break;
			case CollorType.Green:	text.color = new Color(0.0f, 1f, 0.2f); break;
			case CollorType.Blue:	text.color = new Color(0f, 0.709f, 1f); break;
			case CollorType.Purple:	text.color = new Color(0.568f, 0f, 0.992f); break;
		}
	}

	public void ShowImmuneEffect(float scale, int position, float delay = 0)
	{
		// Example: the first call shows the text and sets the cooldown to 0.2. A second call
		// within 0.2 s shows nothing and resets it to 0, so a third call shows again even if it
		// follows at once.
		if(immuneCooldown > float.Epsilon)
		{
			immuneCooldown = 0;
			return;
		}

		var view = effectController.ApplyEffectToSlot("resist", position, true, 0.3f + delay, delay);
		var text = view.GetComponent<UnityEngine.UI.Text>();
		text.rectTransform.anchoredPosition = new Vector2(UnityEngine.Random.Range(-25, 25), UnityEngine.Random.Range(-50, 50));
		text.rectTransform.localScale = new Vector3(scale, scale, 1);
		Localization.Localize(text, "battle.invulnerable", LocalizationDataType.misc);
		immuneCooldown = 0.2f;
	}

	public BattleCardView GetCardView(string id)
	{
        // Picks the first icon that is not a zombie and whose id matches, or returns null when
        // there is none.
        return ic.hud.abilityIconsNode.elements.FirstOrDefault(val => !val.isZombie && (val as BattleCardView).id == id) as BattleCardView;
	}

    #region Speachbubble

    public IEnumerator ShowSpeechBubbleCoro(string text, string chatarcer, float disposeTime = 0)
    {
        // Empty or null text skips the bubble and just yields once.
        if (!string.IsNullOrEmpty(text))
        {
            yield return new CoroProcess(dialogues.bubbles.ShowAdvanced(text, BubbleType.AdviceBig, BubblePosition.middle, chatarcer, false, true, 0f));

            // With a dispose time above 0.01 s the bubbles are cleared after that wait; otherwise
            // they stay until cleared elsewhere.
            if (disposeTime > 0.01f)
            {
                yield return GetWait(disposeTime);
                dialogues.bubbles.Clear();
            }
        }
        yield return null;
    }

    public IDisposable ShowSpeechBubble(string text, string character, float disposeTime = 0)
    {
        var proc = gameController.deprecatedProducer.Execute(ShowSpeechBubbleCoro(text, character, disposeTime));
        // Disposing stops the coroutine and hides the bubble component, whether or not the bubble
        // finished.
        return Disposable.Create(() => { proc.Stop(); HideSpeechBubble(); });
    }

    public void HideSpeechBubble()
    {
        textBubbleComponent.Show(false);
    }
    #endregion

    public void FadeIn(float time)
	{
		fadePanel.In(time);
	}

	//complext version
	public IProcess FadeInCoro(float time)
	{
		fadePanel.In(time);
		// Returns a wait of the same length, so a coroutine that yields it resumes when the fade's
		// time is up.
		return GetWait(time);
	}

	public IProcess FadeOutCoro(float time)
	{
		fadePanel.Out(time);
		return GetWait(time);
	}

	//behind monster
	public void FadeBehindMonster(float amount = 0.3f, float duration = 0.5f)
	{
		if(fadeBehindMonsterTween != null)
		{
			// Killing the running tween keeps two tweens from writing the colour at the same time.
			fadeBehindMonsterTween.Kill();
			fadeBehindMonsterTween = null;
		}

		fadeBehindMonsterTween = DOVirtual.Float (fadeBehindMonsterCurrent, amount, duration, (float f) =>
		{
			dimBehindMonster.material.SetColor("_Color", new Color (0.07f, 0, 0.09f, f) );
		});
		// Stored as the target right away, so an interrupted fade restarts from this target rather
		// than from the alpha currently on screen.
		fadeBehindMonsterCurrent = amount;
	}

	public void Clear()
	{
		// Zero amount and zero duration reset the dim behind the monster.
		FadeBehindMonster(0, 0);
		mainHud.GetComponent<CanvasGroup>().alpha = 1;
		dialogues.bubbles.Clear();
		ClearMonsters();
		DisableEffects();
	}

	public VisualEffectView ApplyEffectToSquadView(string name, float lifetime)
	{
		return effectController.ApplyEffectToScreen(name, lifetime);
	}

	public void CutsceneCameraOnOFf(bool active)
	{
		if(cutsceneCamera.gameObject != null)
			cutsceneCamera.SetActive(active);
	}

	void OnDestroy()
	{
		// Disconnects every subscription added to the collection in Awake.
		collection.DisconnectAll();
	}
}

/// <summary>
/// Base window that closes itself through WindowManager and carries a conceal stream that
/// subclasses can listen to.
/// </summary>
public class Window: InstanceBehaviour
{
	public ConnectionCollector connectionCollector = new ConnectionCollector();
	public bool fragileMode = false;
	public EmptyStream consealStream = new EmptyStream();

	/// <summary>
	/// if emplty stream will not call close - you need to call emptystream on your own
	/// </summary>
	public Action onClose;
	public virtual void Hide()
	{
		
	}

	public void Close()
	{
		WindowManager.instance.CloseWindow(this);
	}

	public void SetCloseButton(Button button)
	{
		// Each call adds another click subscription, so calling it twice for one button closes
		// twice per click.
		button.onClick.AsObservable().Subscribe(_ => Close());
	}
}

/// <summary>
/// Window that reports one result of type TReturn on ReturnStream and then closes.
/// </summary>
public class Window<TReturn> : Window
{
	public Stream<TReturn> ReturnStream = new Stream<TReturn>();

	protected void SetButton(Button button, TReturn result)
	{
		button.onClick.AsObservable().Subscribe(_ =>
		{
			// The result is sent before Close, so listeners receive it while the window is still
			// open.
			ReturnStream.Send(result);
			Close();
		});
	}

	protected void OnConseal(TReturn result)
	{
		// Closing through the conceal stream reports the given result just as a button press
		// would.
		consealStream.Listen(() =>
		{
			ReturnStream.Send(result);
			Close();
		});
	}
}

public class AcceptWindow: Window<bool>
{
	public Button accept;
	public Button reject;

	/// <summary>
	/// Accept reports true and reject reports false.
	/// </summary>
	void Awake()
	{
		SetButton(accept, true);
		SetButton(reject, false);
		OnConseal(true);//accept by default if player closes this window
	}
}
