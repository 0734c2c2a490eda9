/*
 * In fades an Image from black to transparent and then disables it, Out fades it from transparent
 * to opaque, and each returns a wait of the fade time.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class FadePanel : InstanceBehaviour
{
    public Image image;
	
    public IProcess In(float time = 0.4f)
    {
        image.enabled = true;
        image.color = Color.black;
        image.DOFade(0, time).OnComplete(() => image.enabled = false);
        return ic.view.GetWait(time);
    }
	
    public IProcess Out(float time = 0.4f)
    {
        image.enabled = true;
        image.DOFade(1, time).ChangeStartValue(0f);
        return new BattleWait(time);
    }
}
