/*
 * Campaign map card whose Fill sets only the name text, using the location id.
 */
using UnityEngine;
using UnityEngine.UI;

public class CampaignCard : AbstractGameObject
{
    #pragma warning disable

    public Image Art;
    public Image Overlay;
    public Image[] Stars;
    public Text Name;
    public Button button;

    #pragma warning restore

    public void Fill(LocationDescriptor location)
    {
        Name.text = location.id;
    }
}
