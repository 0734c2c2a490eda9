/*
 * On Start, uses the Text's current content as an ID and swaps in the matching ui entry's value,
 * if one is found.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof (Text))]
public class LocalizeIt : MonoBehaviour
{
    void Start()
    {
        var txt = gameObject.GetComponent<Text>();
        var loc = LocalizationManager.instance.ui.Find(localization => localization.ID == txt.text);
        if (loc != null)
        {
            txt.text = loc.GetValue();
        }
    }
}
