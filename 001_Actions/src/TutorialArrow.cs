/*
 * Instantiates an arrow prefab and parks it on a tutorial target with an endlessly looping punch
 * animation.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TutorialArrow : AbstractGameObject{
	public Image arrow;

	private RectTransform transform;
	public virtual void Awake() {
		if (transform == null) {
			transform = GetComponent<RectTransform>();
		}
	}

	public void PointAt(TutorialTarget target, bool down) {
		transform.SetParent(target.transform);
		// When down is true, the arrow sits 50 units above the target, rotated 180 degrees to
		// point down. When false, it sits 50 units below, unrotated. The scale is doubled in both
		// cases.
		transform.localPosition = new Vector3(0, 50, 0)*(down ? 1 : -1);
		transform.rotation = Quaternion.Euler(0, 0, down ? 180 : 0);
		transform.localScale = Vector3.one*2f;
		transform.DOPunchPosition(new Vector2(0, 50), 0.5f, 2, 1, false).SetLoops(-1);
	}

	void OnDestroy() {
		// Stops the infinite tween along with the object.
		transform.DOKill();
	}
}

public static class TutorialArrowExtension {

	public static void PointAt(this TutorialTarget target, bool down) {
		var arrow = Object.Instantiate(Resources.Load("Prefabs/UI/TutorialArrow")) as GameObject;
		TutorialArrow script = arrow.GetComponent<TutorialArrow>();
		script.PointAt(target, down);
	}

}
