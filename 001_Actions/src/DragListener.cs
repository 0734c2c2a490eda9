/*
 * Lets a UI element inside a ScrollRect either scroll the list or be dragged out as a copy,
 * deciding per gesture. OnBeginDrag enters DragTypeDetermination when dragging is enabled. OnDrag
 * then forwards events to the scroll while summing deltas. Once the sum passes the threshold in an
 * allowed direction, the gesture becomes DragObject and DragCorroutine takes over. In that state,
 * pointer positions flow through the private drag stream to move a cloned avatar, and OnEndDrag
 * sends the hit object on endDrag, which the coroutine turns into a target lookup and an
 * actionWithTarget call. SetDrag sets all of this up in one call and returns a disposable that
 * disables it and ends any drag in progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;
using DG.Tweening;
using UniRx;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

public class DragListener : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
	private ScrollRect scroll;
	/// <summary>
	/// Fed by SetDrag; read when a gesture begins and again when it crosses the threshold.
	/// </summary>
	public Cell<bool> dragEnabled = new Cell<bool>(false);
	public RectTransform scannedTransform;
	public Action<object> actionWithTarget;
	public Type filterType;
	/// <summary>
	/// Sum of pointer deltas since OnBeginDrag, compared with tresshold to choose between scrolling
	/// and dragging the object.
	/// </summary>
	private Vector2 aggregatedDelta;
	/// <summary>
	/// Holds the coroutine stop handle, the avatar destroyer and the avatar follow subscription, so
	/// disposing it aborts a drag.
	/// </summary>
	public ConnectionCollector connections = new ConnectionCollector();
	public Stream<GameObject> endDrag = new Stream<GameObject>();
	private Stream<Vector3> drag = new Stream<Vector3>();
	public EmptyStream dragStarted = new EmptyStream();
	public Stream<Component> dragFinished = new Stream<Component>();

	private void Start()
	{
		scroll = GetComponentInParent<ScrollRect>();
		state = DragListenerState.WaitForDrag;
	}

	public DragListenerState state { get; private set; }

	public void OnBeginDrag (PointerEventData eventData) {
		// The state is chosen afresh for each gesture; nothing resets it when the previous gesture
		// ends.
		state = dragEnabled.value ? DragListenerState.DragTypeDetermination : DragListenerState.DragScroll;

		if (scroll != null)
		{
			scroll.OnBeginDrag(eventData);
		}
		// Reset here so the threshold counts only movement from this gesture.
		aggregatedDelta = Vector2.zero;
	}
	
	public void OnEndDrag(PointerEventData eventData)
	{
		// Every state except DragObject just ends the scroll's drag; in DragObject the scroll's
		// drag was already ended when the state switched.
		switch (state)
		{
			case DragListenerState.WaitForDrag:
			{
				if (scroll != null)
				{
					scroll.OnEndDrag(eventData);
				}

				break;
			}

			case DragListenerState.DragTypeDetermination:
			{

				if (scroll != null)
				{
					scroll.OnEndDrag(eventData);
				}

				break;
			}

			case DragListenerState.DragScroll:
			{
				if (scroll != null)
				{
					scroll.OnEndDrag(eventData);
				}

				break;
			}

			case DragListenerState.DragObject:
			{
				// Prefers the object under the pointer and falls back to the dragged object when
				// the raycast hit nothing.
				endDrag.Send(eventData.pointerCurrentRaycast.gameObject  ? eventData.pointerCurrentRaycast.gameObject : eventData.pointerDrag);
				break;
			}
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	/// <summary>
	/// Minimum summed movement in screen pixels along the dominant axis before a gesture is
	/// classified.
	/// </summary>
	public float tresshold = 30f;
	public bool dragAtLeft;
	public bool dragAtRight;
	public bool dragAtUp;
	public bool dragAtDown;

	/// <summary>
	/// Returns true when the summed movement passes tresshold in an enabled direction and that axis
	/// dominates. With tresshold 30, (-40, 10) passes for left, while (-40, 50) can pass only for
	/// up; movement with equal axes passes no check.
	/// </summary>
	private bool CheckTressholds(float x, float y)
	{
		if (dragAtLeft && x < -tresshold && Math.Abs(x) > Math.Abs(y))
		{
			return true;
		}

		if (dragAtRight && x > tresshold && Math.Abs(x) > Math.Abs(y))
		{
			return true;
		}

		if (dragAtDown && y < -tresshold && Math.Abs(x) < Math.Abs(y))
		{
			return true;
		}

		if (dragAtUp && y > tresshold && Math.Abs(x) < Math.Abs(y))
		{
			return true;
		}

		return false;
	}

	public Action onStartDrag;
	public Action onEndDrag;
	/// <summary>
	/// Skips the direction test, so the first drag event in DragTypeDetermination already decides
	/// the gesture.
	/// </summary>
	public bool forceDrag;

	public void OnDrag(PointerEventData eventData)
	{
		switch (state)
		{
			case DragListenerState.WaitForDrag:
			{
				if (scroll != null)
				{
					scroll.OnDrag(eventData);
				}

				break;
			}

			case DragListenerState.DragTypeDetermination:
			{
				if (scroll != null)
				{
					scroll.OnDrag(eventData);
				}
				aggregatedDelta += eventData.delta;
				if (CheckTressholds(aggregatedDelta.x, aggregatedDelta.y) || forceDrag)
				{
					// dragEnabled is checked again because it may have changed since OnBeginDrag;
					// when it is false, the gesture stays a plain scroll.
					if (dragEnabled.value)
					{
						if (scroll != null)
						{
							// Ends the scroll's drag and zeroes its velocity so the list does not
							// keep moving under the dragged copy.
							scroll.OnEndDrag(eventData);
							scroll.velocity = Vector2.zero;
						}
						state = DragListenerState.DragObject;
						// The coroutine runs on menuProducer, and its stop handle goes into
						// connections so disposal aborts it.
						var Pc = GameController.instance.menuProducer.Execute(DragCorroutine(this));
						connections.add = Disposable.Create(() => Pc.Stop());
					}
					else
					{
						state = DragListenerState.DragScroll;
					}
				}
                
				break;
			}

			case DragListenerState.DragScroll:
			{
				if (scroll != null)
				{
					scroll.OnDrag(eventData);
				}

				break;
			}

			case DragListenerState.DragObject:
			{
				// Only the screen position is forwarded; DragCorroutine converts it to world
				// space.
				drag.Send(eventData.pointerCurrentRaycast.screenPosition);
				break;
			}
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	private IEnumerator DragCorroutine(DragListener dragListener)
	{
		// Clones the element as the avatar and registers its destruction in connections, so
		// disposal mid-drag also removes it.
		var avatar = Object.Instantiate(scannedTransform.gameObject).GetComponent<RectTransform>();
		var canvasGroup = avatar.gameObject.GetOrAddComponent<CanvasGroup>();
		
		var disposeObject = Disposable.Create(() => Object.Destroy(avatar.gameObject));
		connections.add = disposeObject;

		// Strips Highlighter children from the copy.
		foreach (var c in avatar.GetComponentsInChildren<Highlighter>())
		{
			Object.Destroy(c.gameObject);
		}
		
		// The avatar must not block raycasts; otherwise the drop raycast would hit the avatar
		// instead of the target beneath it.
		canvasGroup.blocksRaycasts = false;
		var canvas = scannedTransform.GetComponentInParent<Canvas>();
		var worldCamera = canvas.worldCamera;

		avatar.pivot = Vector2.one/2;
		avatar.anchoredPosition = scannedTransform.anchoredPosition;
		// Reparents to the canvas root while keeping its world position, then restores the
		// original local scale.
		avatar.SetParent(canvas.transform, true);
		avatar.localScale = scannedTransform.localScale;
		dragStarted.Send();
		
		// Skips the first position and ignores zero vectors. Each other position places the avatar
		// one unit along the camera ray through that screen point, flattened to z 0.
		var dragDisp = StreamQuery.Skip(dragListener.drag, 1).Listen((vec) =>
		{
			if (avatar == null) return;
			if (vec == Vector3.zero) return;
			var screenRay = RectTransformUtility.ScreenPointToRay(worldCamera, vec);
			vec = screenRay.origin + screenRay.direction;
			vec.z = 0;
			avatar.position = vec;
		});
		connections.add = dragDisp;

		// Called without a null check, so it must be set; SetDrag always sets it.
		onStartDrag();

		Component targetComponent = null;
		// Events with a null object are ignored. Otherwise the drop runs onEndDrag and looks for a
		// filterType component in the hit object's parents. It calls actionWithTarget only on a
		// match, sends dragFinished with the match or null, then disposes the follow subscription
		// and the avatar.
		yield return new WaitForStreamEvent<GameObject>(dragListener.endDrag, (go) =>
		{
			if (go == null) return;
			onEndDrag();
			targetComponent = go.GetComponentInParent(filterType);
			if (targetComponent != null)
			{
				actionWithTarget(targetComponent);
			}
			dragFinished.Send(targetComponent);
			dragDisp.Dispose();
			disposeObject.Dispose();
		});
	}
}

public static class DragExtensions
{
	/// <summary>
	/// Adds or reuses a DragListener on the component's object and wires it so drops are matched
	/// against T. Note that the parameter order is up, left, down, right.
	/// </summary>
	public static IDisposable SetDrag<T, T2>(this T2 component, Action<T> actionWithTarget, ICell<bool> dragEnabled,
		bool startAtUp, bool startAtLeft, bool startAtDown, bool startAtRight, Action<T2> onStartDrag = null, Action<T2> onEndDrag = null) where T2 : MonoBehaviour
	{
		var dragListener = component.gameObject.GetOrAddComponent<DragListener>();
		dragListener.scannedTransform = component.GetComponent<RectTransform>();
		// The cast happens here so that DragListener can hold an untyped action.
		dragListener.actionWithTarget = (obj) => { actionWithTarget((T) obj); };
		dragListener.filterType = typeof(T);
		// Binds the listener's cell to the caller's, so changes take effect at the next gesture
		// start or threshold check.
		dragListener.dragEnabled.SetInputCell(dragEnabled);
		dragListener.dragAtLeft = startAtLeft;
		dragListener.dragAtRight = startAtRight;
		dragListener.dragAtUp = startAtUp;
		dragListener.dragAtDown = startAtDown;
		// Null callbacks are wrapped so that DragCorroutine can call these without checks.
		dragListener.onStartDrag = () =>
		{
			if (onStartDrag != null)
			{
				onStartDrag(component);
			}
		};
		dragListener.onEndDrag = () =>
		{
			if (onEndDrag != null)
			{
				onEndDrag(component);
			}
		};
		// Disposal switches dragging off permanently and disposes connections, ending any drag
		// coroutine, avatar and follow subscription in progress.
		return Disposable.Create(() =>
		{
			dragListener.dragEnabled.SetInputCell(new StaticCell<bool>(false));
			dragListener.connections.Dispose();
		});
	}
}
