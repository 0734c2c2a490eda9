/*
 * A damage-over-time puddle on one enemy slot. Spread derives dps, ticks Dot on monsterDt and
 * shows the view unless a subclass draws its own. It also marks each occupant of the slot with a
 * FakeEffect. Dot hits the living enemy at that slot once per full interval.
 */
using System;
using System.Linq;
using MsgPack.Serialization;
using UniRx;
[Serializable]
public class SlotDot : InstanceEffect
	{
	public int slot;
	protected IEffectViewProxy currentView;
	float timeBuffer = 0;
	public float dps = 1f;
	public float damage = 1f;
	public float interval = 2f;
	public string effectName = "acid_puddle";
	public string fakeEffectIcon = string.Empty;


	public virtual bool isCustomShow
		{
		get
			{
			return false;
			}
		}

	public override bool exclusive
		{
		get
			{
			return false;
			}
		}

	public override void Spread ()
		{
		base.Spread ();
		interval = GameData.instance.battleDesign.baseDotInterval;
		timeBuffer = 0f;
		// A damage of 6 over a duration of 3 gives a dps of 2, so a 2 second interval then hits
		// for 4.
		dps = damage / duration;
		collect = root.monsterDt.Listen (Dot);
		if (!isCustomShow)
			{
			currentView = root.view.ApplyEffectToSlot (effectName, slot, this);
			}
		FakeEffect currentEffect = null;
		collect = root.enemies.Slot (slot).Bind (enemy =>
		{
			if (enemy == null)
				{
				return;
				}
			if (currentEffect != null)
				{
				currentEffect.ToSleep ();
				}
			// Each new occupant gets a FakeEffect whose duration comes from the timer's
			// revertedAbsoluteProgress; the previous FakeEffect is put to sleep first.
			currentEffect = new FakeEffect ()
				{
				duration = (float)timer.revertedAbsoluteProgress.value,
				icon = fakeEffectIcon
				};
			enemy.PushEffect (currentEffect);
			collect = Disposable.Create (() =>
				{
				currentEffect.ToSleep ();
				});
		});
		}

	public override void ToSleep ()
		{
		base.ToSleep ();
		if (currentView != null)
			{
			currentView.SetTrigger ("end");
			}
		}

	#region Hit Actions
	public virtual int GetNewTarget ()
		{
		return slot;
		}

	public virtual void Show ()
		{
		}

	public virtual void Dot (float dt)
		{
		timeBuffer += dt;
		// The loop lets one large dt produce several hits. A buffer of 5 with an interval of 2
		// hits twice and keeps 1; a buffer of exactly 2 does not hit yet.
		while (timeBuffer > interval)
			{
			// The call is made for its side effect: a subclass may move slot here before the
			// target lookup.
			GetNewTarget ();
			var target = root.enemies.aliveEnemies.FirstOrDefault (val => val.position.value == slot);
			if (target != null)
				{
				root.ApplyHit (
					new HitInfo ()
						{
						damage = dps * interval,
						sourceDamage = sourceHitDamage.Card,
						dotType = DotEffectType.Acid
						},
						target
						);
				}
			timeBuffer -= interval;
			}
		}
	#endregion

	#region IIconAble implementation

	public override string icon
		{
		get
			{
			return "trap";
			}
		}
	#endregion
	}
