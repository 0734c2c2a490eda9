/*
 * Base behaviour for pooled UI objects that implement ILivingState. It carries life-cycle flags
 * and indices, and plays DOTween animations when an object appears, is replaced or is disposed.
 * OnAppear adds a CanvasGroup if the object has none, and OnDispose later fades that group out, so
 * OnDispose expects OnAppear to have run first.
 */
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

public class AbstractGameObject : InstanceBehaviour, ILivingState
{
  public int visibleIndex;
  public int previousLifeIndex;

  public bool isZombie;
  public ConnectionCollector connections = new ConnectionCollector();
  public Cell<int> currentIndex = new Cell<int>();

  public bool isFresh = true;

  public bool isDying;
  
  public virtual void OnAppear()
  {
    var canvasGroup = gameObject.GetComponent<CanvasGroup>();
    if (canvasGroup == null)
    {
      canvasGroup = gameObject.AddComponent<CanvasGroup>();
    }
    canvasGroup.alpha = 0;
    canvasGroup.DOFade(1, 0.3f);
    
    gameObject.GetComponent<RectTransform>().localScale = new Vector3(0.5f, 0.5f, 0.5f);
    // ChangeStartValue(0) makes the scale tween begin at zero rather than at the 0.5 just
    // assigned, and the elastic ease then swings around 1 before settling.
    gameObject.GetComponent<RectTransform>().DOScale(1, 0.3f).SetEase(Ease.InOutElastic, 1.25f).ChangeStartValue(0);
  }

  public virtual void OnRecycle()
  {
  }

  public virtual void OnReplace()
  {
    gameObject.GetComponent<RectTransform>().localScale = new Vector3(0.25f, 0.25f, 0.25f);
    gameObject.GetComponent<RectTransform>().DOScale(1, 0.5f).SetEase(Ease.InOutElastic, 1.25f).ChangeStartValue(0);
  }

  public bool isAlive
  {
    // Returns the inverse of isZombie.
    get { return !isZombie; }
  }

  public string prefabName = string.Empty;

  public virtual IEnumerator<IProcess> OnDispose()
  {
    var canvasGroup = gameObject.GetComponent<CanvasGroup>();
    canvasGroup.DOFade(0, 0.3f);
    // The wait matches the 0.3 s fade, so a caller stepping this coroutine resumes only once the
    // object is invisible.
    yield return ic.view.GetWait(0.3f);
  }
}
