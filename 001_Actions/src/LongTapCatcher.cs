/*
 * Detects a long press. While the pointer is down, Update adds frame time to timePressed, and the
 * binding fires once the total reaches 0.7 seconds. Pointer up or exit stops the timing, and the
 * next frame resets the total. A completed long tap clears isDirty, so the pointer up that follows
 * sends no release.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;

public class LongTapCatcher : InstanceBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
	public Cell<float> timePressed = new Cell<float>();
	public EmptyStream stream = new EmptyStream();
	public Stream<bool> unpressStream = new Stream<bool>();
	public Stream<bool> stateStream = new Stream<bool>(); 
	public EmptyStream released = new EmptyStream();
	public Vector2 pressPosition = new Vector2();
    public bool pressed = false;

    /// <summary>
    /// Set on pointer down, and gates the release signals on pointer up.
    /// </summary>
    bool isDirty = false;

	public void Awake() {
		Init();
	}

	public virtual void Init() {
		UpdateBind();
	}

	public virtual void UpdateBind() {
		timePressed.Bind(val => {
			if (val >= 0.7f) {
				stream.Send();

				unpressStream.Send(true);
				pressed = false;
				timePressed.value = 0;
			    isDirty = false;
			}
		});
	}

	public IDisposable Listen(Action act) {  
		return stream.Listen(act);
	}

	public void Update() {
		if (pressed) {
			timePressed.value += Time.deltaTime;
		} else {
			timePressed.value = 0;
		}
	}

    public void Kill() {
    }

	public virtual void OnPointerDown(PointerEventData eventData) {
		if (eventData == null) {
			return;
		}
		pressPosition = eventData.pressPosition;
		pressed = true;
		stateStream.Send(true);

	    isDirty = true;
	}

	public virtual void OnPointerUp(PointerEventData eventData) {
		pressed = false;
		stateStream.Send(false);
	    if (isDirty) {
            unpressStream.Send(false);
	        released.Send();
	        isDirty = false;
	    }
	}

	/// <summary>
	/// Leaves isDirty set, so a later pointer up still sends released.
	/// </summary>
	public void OnPointerExit(PointerEventData eventData) {
		pressed = false;
		stateStream.Send(false);
	}
}
