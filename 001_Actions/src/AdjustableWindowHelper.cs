/*
 * Every frame, including in the editor, copies the image's anchored position and size into the
 * material's _WindowPos and _WindowSize. If img is not assigned, Awake falls back to the Image on
 * the same object.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class AdjustableWindowHelper : MonoBehaviour {

    public Image img;
    public Material mat;
    RectTransform rect;

    void Awake()
    {
        if (img == null)
        {
            this.img = GetComponent<Image>();
        }

        this.mat = this.img.material;
        rect = this.img.rectTransform;
    }

    void Update()
    {
        this.mat.SetVector("_WindowPos", this.rect.anchoredPosition);
        this.mat.SetVector("_WindowSize", this.rect.sizeDelta);
    }
}
