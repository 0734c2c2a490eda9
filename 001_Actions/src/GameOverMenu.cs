/*
 * Game-over overlay where Show resets alpha to 0 and fades the CanvasGroup in over 0.4 s, and
 * ToMap hides it before invoking the optional toMap callback.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameOverMenu : MonoBehaviour
{
    public CanvasGroup CanvasGroup;
    public System.Action toMap;

    public void Show()
    {
        gameObject.SetActive(true);
        CanvasGroup.interactable = true;
        CanvasGroup.alpha = 0;
        CanvasGroup.DOFade(1, 0.4f);
    }
    public void Hide()
    {
        CanvasGroup.DOFade(0, 0.4f);
        gameObject.SetActive(false);
    }
    public void ToMap()
    {
        Hide();
        toMap?.Invoke();
    }
    public void TryAgain()
    {

    }
    public void EditParty()
    {

    }
}
