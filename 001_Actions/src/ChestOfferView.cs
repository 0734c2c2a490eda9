/*
 * Fills a shop entry for a chest offer. It always sets the price. Only when the offer is a
 * ChestOffer does it also set the header, the small icon and a buy click that opens the chest
 * purchase popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChestOfferView : OfferView {
    public Text header;    
    public Image icon;    


    public override void Fill(IOffer offer, PurchaseAPI controller) {        
        price.text = offer.price.Count.ToString();
        var chestOffer = offer as ChestOffer;
        if(chestOffer == null)
            return;
        var chest = chestOffer.target;
        header.text = chest.name;
        connections.Add(icon.SetSprite(TagEnum.campaign, chest.icon+"_small", icon.sprite));
        connections.Add(buy.BindClick(() => PopupController.Show(PopupType.BuyChest, chestOffer)));
    }
}
