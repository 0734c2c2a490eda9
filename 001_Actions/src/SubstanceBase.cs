/*
 * Reactive value built from a base and a list of intrusions, where each intrusion pairs an
 * influence with the living object that owns it. Derived classes combine the two in Result. Every
 * add, removal, influence update or base change recomputes the value and sends it on the update
 * stream only when it differs. Each Affect call returns a handle that removes its intrusion, and
 * the same handle is registered to run when the intruder goes asleep. The base is either set
 * locally or bound to another cell.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.InternalUtil;

[System.Serializable]
public abstract class SubstanceBase<T, InfT> : ICell<T>
{
	public T localBase;
	ICell<T> externalBase;
	[System.NonSerialized]
	IDisposable externalBaseConnection;

	Stream<T> update;
	/// <summary>
	/// result caches the last computed value, and value returns it without recomputing.
	/// </summary>
	T result;

	[System.NonSerialized]
	protected List<Intrusion> intrusions;

	//methods
	protected abstract T Result();

	/// <summary>
	/// This constructor leaves localBase and result at default(T).
	/// </summary>
	public SubstanceBase()
	{
	}

	public SubstanceBase(T baseVal)
	{
		localBase = baseVal;
		result = localBase;
	}

	public T baseValue
	{
		get
		{
			return localBase;
		}
		set
		{
			// Setting a local base first cuts any external binding, so the bound cell can no
			// longer overwrite it.
			if (externalBaseConnection != null) 
			{
				externalBaseConnection.Dispose();
				externalBaseConnection = null;
			}
			
			localBase = value;
			UpdateAll();
		}
	}

	public ICell<T> baseValueReactive
	{
		set
		{
			// Bind fires immediately, so the current external value becomes the base right away;
			// an earlier external connection is dropped first.
			if (externalBaseConnection != null)
			{
				externalBaseConnection.Dispose();
				externalBaseConnection = null;
			}
			externalBaseConnection = value.Bind(val =>
			{
				localBase = val;
				UpdateAll();
			});
		}
	}

	public IDisposable Bind(System.Action<T> action)
	{
		if (update == null)
			update = new Stream<T>();

		// Bind calls the action once with the cached result before listening. The stream is
		// created lazily, and UpdateAll sends nothing while it does not exist.
		action(result);
		return update.Listen(action);
	}

	public IDisposable OnChanged(System.Action action)
	{
		// Unlike Bind, this does not call the action with the current value.
		return ListenUpdates(_ => action());
	}

	public IDisposable ListenUpdates(System.Action<T> action)
	{
		if (update == null)
			update = new Stream<T>();
		return update.Listen(action);
	}

	public IStream<T> updates
	{
		get
		{
			return update ?? (update = new Stream<T>());
		}
	}

	public T value => result;

	/// <summary>
	/// An intrusion holds one influence, its owner, and the subscriptions to drop when it is
	/// removed.
	/// </summary>
	protected class Intrusion
	{
		public ILiving intruder;
		public InfT influence;
		public IDisposable awakeConnection;
    	public IDisposable updateConnection;
	}

	private Intrusion AffectInner(ILiving intruder, InfT influence)
	{
		// A null intruder is logged and given an Intrusion that is never added to the list, so
		// nothing is recomputed.
		if (intruder == null) {
			Logger.Say("intruder is zero");
			return new Intrusion();
		}
		// The list is created lazily, which is why each Result override treats a null list as
		// having no influences.
		if (intrusions == null) {
			intrusions = new List<Intrusion>();
		}
		var intrusion = new Intrusion()
			{
				intruder = intruder,
				influence = influence,
			};

		intrusions.Add(intrusion);
		OnAdd(intrusion);
		return intrusion;
	}

    private class DisposableAffect : IDisposable
    {
        public Intrusion intrusion;
        public SubstanceBase<T, InfT> substance;

        public void Dispose()
        {
            // Dispose clears its own references, so a second dispose, such as the intruder going
            // asleep after a manual dispose, does nothing.
            if(substance != null)
            {
                substance.ClearIntrusion(intrusion);
            }
            substance = null;
            intrusion = null;
        }
    }

	public virtual IDisposable AffectUnsafe(InfT influence)
	{
		// This uses a fresh TagCollector as the intruder, so removing the influence depends on the
		// returned handle.
		return Affect(new TagCollector(), influence);
	}

	public virtual IDisposable AffectUnsafe(ICell<InfT> influence)
	{
		return Affect(new TagCollector(), influence);
	}

	public virtual IDisposable Affect(ILiving intruder, InfT influence)
	{
		// An intruder that is no longer alive adds nothing and gets a handle that does nothing.
		if (!intruder.isAlive)
			return new CellUtils.EmptyDisposable();

		var intrusion = AffectInner(intruder, influence);

		var d = new DisposableAffect
        {
            intrusion = intrusion,
            substance = this,
        };

        // Registering with the intruder removes the intrusion when it goes asleep, even if the
        // caller drops the handle.
        intruder.DisposeWhenAsleep(d);

        return d;
	}

	public virtual IDisposable Affect(ILiving intruder, ICell<InfT> influence)
	{
		if (!intruder.isAlive)
			return new CellUtils.EmptyDisposable();

		// The cell's current value is used at once. Later updates overwrite the intrusion's
		// influence and recompute until the intrusion is cleared, which disposes this connection.
		var intrusion = AffectInner(intruder, influence.value);

		intrusion.updateConnection = influence.ListenUpdates(val=>
		{
			intrusion.influence = val;
			OnUpdate(intrusion);
		});

		var d = new DisposableAffect
        {
            intrusion = intrusion,
            substance = this,
        };

        intruder.DisposeWhenAsleep(d);

        return d;
	}

	public virtual IDisposable Affect(ILiving intruder, InfT influence, IEmptyStream update)
	{
		if (!intruder.isAlive)
			return new CellUtils.EmptyDisposable();
		
		var intrusion = AffectInner(intruder, influence);

		// Here the influence itself stays fixed, and each stream signal only forces a recompute,
		// which suits influences such as functions whose output changes.
		intrusion.updateConnection = update.Listen(() =>
			{
				OnUpdate(intrusion);
			});

		var d = new DisposableAffect
        {
            intrusion = intrusion,
            substance = this,
        };

		intruder.DisposeWhenAsleep(d);

		return d;
	}

	protected virtual void OnAdd(Intrusion intrusion)
	{
		UpdateAll();
	}

	protected virtual void OnRemove(Intrusion intrusion)
	{
		UpdateAll();
	}

	protected virtual void OnUpdate(Intrusion intrusion)
	{
		UpdateAll();
	}

	protected virtual void UpdateAll()
	{
		var next = Result();
		// Equal results are not resent. For example, adding an influence of 0 to an additive cell
		// sends nothing.
		if (EqualityComparer<T>.Default.Equals(next, result) == false) {
			result = next;
			if (update != null) {
				update.Send(result);
			}
		}
	}

	protected virtual void ClearIntrusion(Intrusion intr)
	{
		// The intrusion is removed before OnRemove recomputes, so Result no longer includes it.
		intrusions.Remove(intr);

		if (intr.awakeConnection != null)
			intr.awakeConnection.Dispose();

		if (intr.updateConnection != null)
			intr.updateConnection.Dispose();

		OnRemove(intr);
	}
}
