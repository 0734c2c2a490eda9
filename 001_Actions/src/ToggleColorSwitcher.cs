/*
 * Sets the graphic to SelectedColor while the toggle is on and UnSelectedColor while it is off.
 * Each value change triggers the update.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof (Toggle))]
public class ToggleColorSwitcher : MonoBehaviour
{
    public Graphic Graphic;
    public Color SelectedColor;
    public Color UnSelectedColor;

    private void Awake()
    {
        GetComponent<Toggle>().OnValueChangedAsObservable()
            .Subscribe(b =>
            {
                Graphic.color = b ? SelectedColor : UnSelectedColor;
            });
    }
}
