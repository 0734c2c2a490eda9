/*
 * Menu screen that only shows the localized random map unlock text.
 */
using UnityEngine.UI;

public class RandomMapDummy:MenuScreen
{
    public Text desc;

    public override void Awake()
    {
        base.Awake();
        Localization.Localize(desc,"randomMap.Unlock");
    }
}
