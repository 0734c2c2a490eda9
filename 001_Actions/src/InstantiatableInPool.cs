/*
 * Base class for pooled objects: recycling disconnects the collected subscriptions, then hands the
 * object back to its pool.
 */
using UnityEngine;

public abstract class InstantiatableInPool : InstanceBehaviour {

	public IInstantiationPoolBase pool;

	public string prefabName;

	[HideInInspector]
	public ConnectionCollector connections = new ConnectionCollector();

	public virtual void Recycle() {
		if(pool == null) {
			return;
		}
		connections.DisconnectAll();
		pool.Recycle(this);
	}

	public void RecycleWithDelay(float secs) {
		// Invoke looks Recycle up by name.
		Invoke("Recycle",secs);
	}
}

public class PoolEntry : InstantiatableInPool {
	
}
