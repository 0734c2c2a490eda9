/*
 * Tracks whether a UI element is held down, and emits that frame's delta time on every frame it
 * stays held. Start adds pointer-down and pointer-up EventTrigger entries that flip the holded
 * cell, and Update reads that cell.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HoldButton : MonoBehaviour {
	public Stream<float> holdDt = new Stream<float>();
	public Cell<bool> holded = new Cell<bool>();

	// Use this for initialization
	void Start () {
		EventTrigger trigger = UnityUtils.GetOrAddComponent<EventTrigger>(gameObject);
		var pointerDownEntry = new EventTrigger.Entry {
			eventID = EventTriggerType.PointerDown
		};
		pointerDownEntry.callback.AddListener(delegate(BaseEventData eventData) { 
			holded.value = true;
		});
		trigger.triggers.Add(pointerDownEntry);

		var pointerUpEntry = new EventTrigger.Entry {
			eventID = EventTriggerType.PointerUp
		};
	    pointerUpEntry.callback.AddListener(delegate(BaseEventData eventData) { holded.value = false; });
		trigger.triggers.Add(pointerUpEntry);
    }

	// Update is called once per frame
	void Update () {
		// Summing the emitted values gives the total hold time in seconds.
		if (holded.value) {
			holdDt.Send(Time.deltaTime);
		};
	}

	void OnPointerDown(BaseEventData eventData) { holded.value = true; }
	void OnPointerUp(BaseEventData eventData)   { holded.value = false;  }
}
