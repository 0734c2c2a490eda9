/*
 * Shop row for a card offer that instantiates a ShopAbilityCardView prefab under cardTransform.
 * Each Fill first drops old subscriptions and destroys the previous card instance, so repeated
 * fills don't stack cards or handlers. The buy button opens the BuyCard popup and subscribes to
 * its cardBuyed stream. After each purchase that refreshes the price and the card view.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class CardOfferView : OfferView
{
    public Text name;
    public Transform cardTransform;
    GameObject prefabCard;

    public override void Fill(IOffer offer, PurchaseAPI controller)
    {
        connections.DisconnectAll();
        if (prefabCard != null)
            Object.Destroy(prefabCard);

        CardOffer cardOffer = offer as CardOffer;

        if (cardOffer != null)
        {
            prefabCard = Instantiate(Resources.Load("Prefabs/UI/Build/ShopAbilityCardView")) as GameObject;
            prefabCard.transform.transform.SetParent(cardTransform);
            prefabCard.transform.localScale = Vector3.one;
            prefabCard.transform.localPosition = Vector3.zero;

            var cardView = prefabCard.GetComponent<ShopAbilityCardView>();
            // With raycasting off, the card background doesn't catch UI taps.
            cardView.bg.raycastTarget = false;

            FillCardView(cardView, cardOffer);

            connections.Add(buy.BindClick(() =>
            {
                var buyPopup = PopupController.Show<CardOffer>(PopupType.BuyCard, cardOffer) as BuyCardView;
                // The subscription is stored in connections, so the next Fill clears it.
                connections.Add(
                    buyPopup.cardBuyed.Listen(() =>
                    {
                        price.text = cardOffer.priceAcorn.count.ToString();
                        FillCardView(cardView, cardOffer);
                    })
                );

            }));


            this.name.text = cardOffer.target.name;
            price.text = cardOffer.priceAcorn.count.ToString();
        }
    }


    void FillCardView(CardView view, CardOffer data)
    {
        // view.Fill фолит данными если карта с эти id существует и трогает у этой карты состояние, поэтомук передаем данные существующей карты

        CardContainerBase card = GameController.instance.primalBody.availableAbilities.FirstOrDefault(val => val.id == data.target.id);
        // Falls back to the offer's own target when the player has no ability with that id, so
        // unowned cards still render.
        var cardForView = card ?? data.target;
        view.Fill(cardForView,false);
    }
}
