/*
 * Shows SpriteOn while the toggle is on and SpriteOff while it is off, updating on each value
 * change.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof (Toggle))]
public class ToggleSpriteSwitcher : MonoBehaviour
{
    public Image Image;
    public Sprite SpriteOn;
    public Sprite SpriteOff;

    private void Awake()
    {
        GetComponent<Toggle>().OnValueChangedAsObservable()
            .Subscribe(b => Image.sprite = b ? SpriteOn : SpriteOff);
    }
}
