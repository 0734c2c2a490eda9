/*
 * Blocks UI input everywhere except over one target rect, and can draw a highlighter around that
 * target. Set and RestrictAny activate the blocker and choose the target. Highlight and BlinkOn
 * show the glow for a while. IsRaycastLocationValid decides where clicks get through. The
 * highlighter is loaded from Resources when needed and then reused.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TouchRestrictor : InstanceBehaviour, ICanvasRaycastFilter {



	public Highlighter high;
	public RectTransform target;
	public RectTransform dummyTarget;
	public Transform highlightNode;

	/// <summary>
	/// Holds the action that hides the glow shown by Highlight. The next Highlight call runs it
	/// before doing anything else.
	/// </summary>
	private ConnectionCollector collector = new ConnectionCollector();
	public enum HighlihterTextType {
		NoText, Hold, Drag, Drop
	}
	
	/// <summary>
	/// Returning false lets the ray pass through this blocker. With no target, every point is
	/// blocked. With a target, points inside it pass. If the target is inactive, or its CanvasGroup
	/// is non-interactable or at alpha 0.1 or below, every point passes.
	/// </summary>
	public bool IsRaycastLocationValid (Vector2 sp, Camera eventCamera) {
		if(target != null) {
			bool inRect = RectTransformUtility.RectangleContainsScreenPoint (target, sp, eventCamera);
			bool visibible = target.gameObject.activeInHierarchy && (target.GetComponent<CanvasGroup>() == null ||
													target.GetComponent<CanvasGroup>().interactable && target.GetComponent<CanvasGroup>().alpha > 0.1f );
			return !inRect && visibible;
		}
		return true;
	}

	public void SpawnGlow() {
		if (high == null || high.gameObject == null) {
			high = (Instantiate(Resources.Load("Prefabs/UI/Highlighter"), gameObject.transform) as GameObject)
				.GetComponent<Highlighter>();
		}
	}

	public IEnumerator BlinkOn(RectTransform newTarget) {
		SpawnGlow();
		Highlight(true, newTarget);

		high.anim.SetTrigger("Blink");
		yield return new BattleWait(0.5);

		Highlight(false);
	}
	
	public void Highlight(bool state, RectTransform newTarget = null) {
		
		collector.DisconnectAll();
		if (high == null) {
			SpawnGlow();
		}
		
		// The blocker stays active while it shows a glow or while a restriction target is set.
		gameObject.SetActive(state || target != null);
		if ( state ) {
			high.gameObject.SetActive(true);
			// Parents the glow to the target and stretches it to the target's full size, then
			// reparents it keeping world position, so the offsets extend it 14 units past each
			// edge.
			high.rect.SetParent(newTarget.transform, false );
			Utils.ResetTransform(high.rect);
			high.rect.anchorMin = Vector2.zero;
			high.rect.anchorMax = Vector2.one;
			high.rect.offsetMax = high.rect.offsetMin = new Vector2(0, 0);
			high.rect.transform.SetParent(newTarget.transform, true);
			high.rect.offsetMin = new Vector2(-14, -14);
			high.rect.offsetMax = new Vector2(14, 14);
			collector.add = new DisposableAction(() => {
				high.gameObject.SetActive(false);
			});
		}
	}

	public void RestrictAny(bool state) {
		Set(state, dummyTarget, false, HighlihterTextType.NoText);
	}

	public void Set(bool state, RectTransform newTarget = null, bool highlight = true,
		HighlihterTextType textType = HighlihterTextType.NoText) {
		if (state) {
		    gameObject.transform.SetAsLastSibling();
		}
		gameObject.SetActive(state);

		// RestrictAny passes dummyTarget with no glow, which blocks input everywhere outside that
		// rect.
		target = newTarget != null ? newTarget : null;
		if (highlight && newTarget != null) {
			SpawnGlow();
		}

		if (high != null) {
			high.gameObject.SetActive(highlight && newTarget != null && state);
			if (high.hold != null) {
				high.hold.gameObject.SetActive(textType != HighlihterTextType.NoText);
			}
			if (state) {
				switch (textType) {
					case HighlihterTextType.Hold:
						Localization.Localize(high.hold, "hold_it", LocalizationDataType.ui);
						break;
					case HighlihterTextType.Drag:
						Localization.Localize(high.hold, "drag_it", LocalizationDataType.ui);
						break;
					case HighlihterTextType.Drop:
						Localization.Localize(high.hold, "drop_it", LocalizationDataType.ui);
						break;
				}
			}
		}
		if (highlight && newTarget != null && state) {
			high.transform.SetParent(newTarget.transform, false);

			Utils.ResetTransform(high.rect);
			high.rect.anchoredPosition = Vector2.zero;
			high.rect.sizeDelta = Vector2.zero;
			high.rect.anchorMin = Vector2.zero;
			high.rect.anchorMax = Vector2.one;

			high.rect.SetParent(newTarget.transform, true);
			high.rect.offsetMin = new Vector2(-14, -14);
			high.rect.offsetMax = new Vector2(14, 14);

			high.rect.SetAsLastSibling();
			high.anim.SetTrigger("Appear");
		}
	}
	void Off() {
		high.gameObject.SetActive(false);
	}

}
