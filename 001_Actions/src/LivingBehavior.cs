/*
 * Treats the object as alive while it is active in the hierarchy. On disable it fires the
 * fell-asleep stream and disposes everything registered through DisposeWhenAsleep.
 */
using UnityEngine;

public class LivingBehavior : InstanceBehaviour, ILiving, ILivingState {

	private ConnectionCollector collector;

	public bool isAlive {
		get { return gameObject.activeInHierarchy; }
	}

	private OnceEmptyStream asleep;

	protected virtual void OnDisable() {
		if (asleep != null) {
			asleep.Send();
		}
		if(collector != null ) {
			collector.DisconnectAll();
		}
	}

	public IOnceEmptyStream fellAsleep {
		// The stream is created on first access, so OnDisable sends nothing if nobody asked for
		// it.
		get { return asleep ?? (asleep = new OnceEmptyStream()); }
	}

	public void DisposeWhenAsleep(System.IDisposable disposable) {
		if (collector == null) {
			collector = new ConnectionCollector();
		}
		collector.Collect(disposable);
	}
}
