/*
 * Holds references to the text and image parts of a campaign header.
 */
using UnityEngine.UI;



  public class CampaignHeaderView : UnityEngine.MonoBehaviour
  {
    public Text fillText;
    
    public Text name;

    public Text number;
    
    public Image icon;

    public Image fill;
  }
