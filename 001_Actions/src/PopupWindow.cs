/*
 * Base for popup windows. On enable it hooks background taps when bgTapping is set and, unless
 * isCustomAnimation, fades a CanvasGroup in over 0.3. AnimationClose fades out before hiding.
 * PopupWindow<T> casts untyped data to T, fills it, toggles the object, and on closing disconnects
 * its collector and sends closed, which PopupController listens to.
 */
using DG.Tweening;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public abstract class PopupWindowBase : InstanceBehaviour
{
    public PopupType type;

    private CanvasGroup canvas;
    private Tween tween;

    public bool bgTapping;
    public Button bgDarken;

    public virtual System.Boolean isCustomAnimation
    {
        get { return false; }
    }

    public virtual Boolean transferrableBetweenBattleAndUI
    {
        get
        {
            return true;
        }
    }

    public EmptyStream closed = new EmptyStream();
    public BoolCell currentlyOpen = new BoolCell(false);
    public ConnectionCollector connectionCollector = new ConnectionCollector();

    void OnDestroy()
    {
        connectionCollector.DisconnectAll();
    }

    public abstract void Show(Boolean state, System.Object data);

    public void Hide()
    {
        // Through the object overload an empty string becomes null for any T other than string, so
        // Fill is skipped.
        Show(false, string.Empty);
    }

    public virtual void Initialize(PrimalBody body)
    {
    }

    public virtual void OnEnable()
    {
        EnableBgTapping();

        if (isCustomAnimation)
        {
            return;
        }

        canvas = gameObject.GetOrAddComponent<CanvasGroup>();

        if (canvas == null)
        {
            return;
        }

        // A running fade is killed so two tweens don't drive the alpha at once.
        if (tween != null)
        {
            tween.Kill();
        }

        canvas.alpha = 0.0f;

        tween = canvas.DOFade(1.0f, 0.3f);
    }

    public virtual void EnableBgTapping()
    {
        if (bgTapping)
        {
            // The tap listener lives in connectionCollector, which closing clears, so each enable
            // adds it again.
            connectionCollector.add = bgDarken.ClickStream("TapButton").Listen(() => AnimationClose());
        }
    }

    public virtual void AnimationClose()
    {
        // Without a CanvasGroup (custom animation) the window closes at once; otherwise it fades
        // out over 0.3 and then hides.
        if (canvas == null)
        {
            this.Show(false, null);
            return;
        }

        if (tween != null)
        {
            tween.Kill();
        }

        canvas.DOFade(0.0f, 0.3f)
            .OnComplete(this.Hide);
    }
}

public class PopupWindow<T> : PopupWindowBase where T : class
{
    public virtual void Show(Boolean state, T data)
    {
        // Requests that match the current state are ignored, so a second close doesn't send closed
        // again.
        if (state == currentlyOpen.value)
            return;

        if (data != null)
        {
            // Fill runs before the object is activated; null data leaves the contents as they
            // were.
            Fill(data);
        }

        currentlyOpen.value = state;
        gameObject.SetActiveFast(state);

        if (!state)
        {
            connectionCollector.DisconnectAll();
            closed.Send();
        }
    }

    public override void Show(Boolean state, System.Object data)
    {
        // Data that is not a T casts to null, so the window opens or closes without Fill.
        Show(state, data as T);
    }

    public virtual void Fill(T data) { }
}
