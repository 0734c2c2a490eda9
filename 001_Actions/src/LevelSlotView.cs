/*
 * Base view for a level slot on the map. It holds shared UI references, the slot data and a
 * connection collector that is disconnected on destroy. Subclasses override Fill and Activate, and
 * the trigger helpers skip animator calls while stopAnimator is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelSlotView : InstanceBehaviour
{
	public Image back;
	public Button startLevel;
	public Text timerText;
	public Text costText;
	public GameObject timerContent;

	public LevelSlot SlotData;
	public Animator animator;
	public Animator timerAnimator;
	public bool isNew;
	public bool temp;
	public bool stopAnimator;

	public ConnectionCollector collector = new ConnectionCollector();
	public Material cachedMaterial;

	public void Awake()
	{
		// Subclasses create cachedMaterial before calling this Awake so the background gets their
		// instance.
		back.material = cachedMaterial;
	}

	public virtual void Fill(LevelSlot slot)
	{
	}

	public void SetTrigger(string trigger)
	{
		if (!stopAnimator)
			animator.SetTrigger(trigger);
	}

	public void SetTimerTrigger(string trigger)
	{
		if (!stopAnimator)
			timerAnimator.SetTrigger(trigger);
	}

	public virtual IEnumerator Activate(bool appear, float timerDelay, bool forceIdle, bool activeOnly = false)
	{
		yield break;
	}

	void OnDestroy()
	{
		collector.DisconnectAll();
	}
}
