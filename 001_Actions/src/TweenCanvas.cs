using DG.Tweening;
using UnityEngine;

/// <summary>
/// A HUD canvas group with the tween that fades it; a new fade stops the one running.
/// </summary>
public class TweenCanvas
{
	public const float FadeTime = 0.3f;

	public Tween tween;
	public CanvasGroup canvas;

	public TweenCanvas(Tween tween, CanvasGroup canvas)
	{
		this.tween = tween;
		this.canvas = canvas;
	}

	public void Fade(int alpha)
	{
		if (tween != null)
			tween.Kill();
		tween = canvas.DOFade(alpha, FadeTime);
	}
}
