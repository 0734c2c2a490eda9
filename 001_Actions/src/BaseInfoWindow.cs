/*
 * Base popup for card info. Fill forwards to the virtual FillBase, which subclasses override; here
 * FillBase does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaseInfoWindow : PopupWindow<CardContainerBase>
{
    public Text name;
    public Text description;
    public Image icon;
    public IEmptyStream closeStream;

    public virtual void FillBase(CardContainerBase info)
    {
    }

    public override void Fill(CardContainerBase info)
    {
        FillBase(info);
    }
}
