/*
 * Pops a monster portrait in with an elastic scale from 0.3 to full size over 0.3 seconds, and
 * Hide shrinks it to zero; each call first drops the previous sprite load.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class NextMonster : InstanceBehaviour
{
  public Image portrait;
  ConnectionCollector collector = new ConnectionCollector();

  public void Show(string image)
  {
    collector.DisconnectAll();
    gameObject.GetComponent<RectTransform>().localScale = new Vector3(0.3f, 0.3f, 0.3f);
    gameObject.GetComponent<RectTransform>().DOScale(1, 0.3f).SetEase(Ease.InOutElastic, 1.25f).ChangeStartValue(new Vector3(0.3f, 0.3f, 0.3f));
    collector.add = portrait.SetSprite("monster_icons", image);
  }

  public void Hide()
  {
    collector.DisconnectAll();
    gameObject.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
    gameObject.GetComponent<RectTransform>().DOScale(0, 0.3f).SetEase(Ease.InOutElastic, 1.25f);
  }
}
