/*
 * Popup for buying one card offer with acorns. Fill sets the header and card images and shows
 * upgrade progress. For a card the player already owns, that progress is bound to the card's
 * duplicate count so it updates live; otherwise a "new card" label is shown. A successful buy
 * accepts the offer through the trader controller, rebuilds the popup with Refill, then raises
 * cardBuyed, which CardOfferView listens to.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BuyCardView : PopupWindow<CardOffer>
{
    public Text          headerText;
    public Text          buyOneText;
    public Text          costOneText;
    public Text          cardProgressText;
    public Image[] cardImage;
    public Image         fillDublicates;
    public Image         gemOneIcon;
    public Button        buyOneButton;
    public Button        infoButton;
    public Button        closeButton;
    /// <summary>
    /// Sent after each successful purchase, once the popup has already been rebuilt.
    /// </summary>
    public EmptyStream   cardBuyed = new EmptyStream();

    public override void Fill(CardOffer cardOffer)
    {
        headerText.text      = cardOffer.target.name;
        string buyOneTextString = Localization.GetLocale("shop.purchase.cardsBuyOne",
            LocalizationDataType.ui);
        buyOneText.text =string.Format(buyOneTextString, 1) ;
        foreach (var image in cardImage)
        {
            image.SetSprite(TagEnum.ability_card,cardOffer.target.iconName);
        }
        
        var  card = primalBody.availableCards.FirstOrDefault(val => val.id == cardOffer.target.id);
        if (card != null)
        {
            CardState state = card.state;

            connectionCollector.Add(state.duplicates.Bind((val) =>
            {
                int duplesCount = state.duplicates.value;
                int neededCount = state.duplicatesNeededToUpgrade.value;
                int duplesThisLevel = state.duplicatesNeededToUpgradePrevious.value;

                // Progress counts only duplicates gained within the current level. With 7
                // duplicates, 10 needed for the next upgrade and 5 needed for the previous one,
                // the fill is (7-5)/(10-5)=0.4 and the text reads "2/5".
                fillDublicates.fillAmount = (float)(duplesCount - duplesThisLevel) / (float)(neededCount - duplesThisLevel);
                cardProgressText.text   = string.Format("{0}/{1}", (duplesCount - duplesThisLevel), (neededCount - duplesThisLevel));
            }));
        }
        else
        {
            fillDublicates.fillAmount = 0f;
            cardProgressText.text = string.Format("{0}", Localization.GetLocale("inventory.card_new", LocalizationDataType.ui));
        }

        // This check only sets the price color and greys the icon. The click handler checks again
        // with Available when tapped and routes to the not-enough-crystals popup if that fails.
        bool acornCondition = cardOffer.priceAcorn.CheckPay(primalBody, 1);
        costOneText.text      = cardOffer.priceAcorn.count.ToString();
        costOneText.color     = acornCondition ? Color.white : Color.red;
        gemOneIcon.SetBlackAndWhite(acornCondition ? 0 : 1);
        connectionCollector.Add(buyOneButton.ClickStream("TapButton").Listen(() =>
        {
            if (cardOffer.priceAcorn.Available(primalBody, 1))
            {
                GameController.instance.primalBody.traderController.Accept(cardOffer);
                Refill(cardOffer);
                cardBuyed.Send();
            }
            else
            {
                PopupController.Show<Acorn>(PopupType.NotEnoughCrystals, new Acorn(0));
            }
        }));
        connectionCollector.Add(infoButton.ClickStream("TapButton").Listen(() =>
        {
            
           // The card is looked up among available cards first, then among locked cards. If
           // neither list has it, the tap does nothing.
           var info =  Utils.GetElementById(primalBody.availableCards,cardOffer.target.id) ??
            Utils.GetElementById(primalBody.lockedCards,cardOffer.target.id);
           if (info!=null )
           {
               var window = PopupController.Show<CardContainerBase>(PopupType.InfoWindow, info) as CardInfoWindow;
               // The info window's upgrade button is hidden while it is opened from here and shown
               // again once, when that window closes.
               window.upgradeButton.SetActiveSafe(false);
               
               window.closed.Once().Listen(  () =>
               {
                   window.upgradeButton.SetActiveSafe(true);
               });
           }
        }));

        connectionCollector.Add(closeButton.ClickStream("TapButton").Listen(Hide));
    }

    void Refill(CardOffer cardOffer)
    {
        // Fill adds new listeners on every call, so old ones must be dropped first; otherwise each
        // button would run its handler once per past fill.
        connectionCollector.DisconnectAll();
        EnableBgTapping();
        Fill(cardOffer);
    }
}
