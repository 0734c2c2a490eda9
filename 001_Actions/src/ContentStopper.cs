/*
 * Keeps a UI element's anchored Y at -20 or above, correcting it in LateUpdate after every Update
 * call that frame has moved it.
 */
using UnityEngine;

public class ContentStopper : MonoBehaviour {
    private RectTransform rectTransform;

    private void Awake() {
        this.rectTransform = this.GetComponent<RectTransform>();
    }

    private void LateUpdate() {
        if ((double) this.rectTransform.anchoredPosition.y < -20.0) {
            // Vector2 is a struct, so this copy is edited and then assigned back to the property.
            Vector2 anchoredPosition = this.rectTransform.anchoredPosition;
            anchoredPosition.y = -20f;
            this.rectTransform.anchoredPosition = anchoredPosition;
        }
    }
}
