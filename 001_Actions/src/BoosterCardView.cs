/*
 * Shows a consumable card from its container. Fill binds the consumable count to the count text,
 * to a grey shader flag and to the card's unlocked flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoosterCardView : CardView
{
  public Image icon;

  public Image countImage;

  public Text count;

  /// <summary>
  /// inBuild and material are ignored. The greyable material is created once per view and shared by
  /// the background, icon and count image.
  /// </summary>
  public override void Fill(CardContainerBase data, bool inBuild = false, Material material = null)
  {
    connections.DisconnectAll();

    if(cachedMaterial == null){
      cachedMaterial = Object.Instantiate(Resources.Load("Images/FX/Materials/UIGreyable")) as Material;
    }

    bg.material = cachedMaterial;
    icon.material = cachedMaterial;
    countImage.material = cachedMaterial;
    

    icon.SetSprite(TagEnum.consumable, data.iconName);
    icon.SetNativeSize();
    icon.GetComponent<RectTransform>().localScale = new Vector3(0.85f, 0.85f);
    
    cadrType = CardType.Consumable;

    connections.add = data.GetState<ConsumableState>().count.Bind(val => {
      // For example, a count of -1 displays "0", turns the card grey and locks the card data. Any
      // positive count unlocks it.
      count.text = val.Clamp(0, int.MaxValue).ToString();
      cachedMaterial.SetFloat("isGrey", val > 0 ? 0 : 1 );
      if(val <= 0) {
        data.unlocked = false;
      } else {
        data.unlocked = true;
      }
    });

    cardInfo = data;
  }

}
