/*
 * Offers to buy, for crystals, the exact shortfall of the resource a card needs to upgrade. Fill
 * works out the missing amount and finds the trader's offer for that resource by matching names.
 * It prices the shortfall in proportion to that offer. The process button then either opens a
 * not-enough-crystals popup or applies a partial purchase to the card.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

    public class NotEnoughView : PopupWindow<CardContainerBase>
    {
        public Button closeButton;
        public Button processButton;

        public Text headerText;
        public Text offerText;
        public Image itemIcon;
        public Text itemsCount;
        public Text buttonText;

        public override void Fill(CardContainerBase card)
        {
            // Bound before any lookup, so the close button stays wired even when the window closes
            // early below.
            connectionCollector.Add(closeButton.ClickStream("TapButton").Listen(Hide));
            var resourcePack = card.state.resourceNeededToUpgrade.value;
            Localization.Localize(headerText, "inventory.not_enough_resources.header", LocalizationDataType.ui);
            var description = Localization.GetLocale("inventory.not_enough_resources.description", LocalizationDataType.ui);
            description = string.Format(description, Localization.GetLocale(resourcePack.ToString().ToLower(), LocalizationDataType.ui));
            offerText.text = description;
            var currentCount = resourcePack.Current(primalBody);
            var needResource = resourcePack.count - currentCount.value;
            var resourcePackOffer = primalBody.traderController.resources.FirstOrDefault(val => val.ware.ToString() == resourcePack.ToString());
            UpgradeResource baseResource;
            
            // With no trader offer for this resource, the window animates closed and the process
            // button is never bound.
            if (resourcePackOffer == null)
            {
                AnimationClose();
                return;
            } else
            {
                baseResource = resourcePackOffer.ware as UpgradeResource;
            }

            // Price scales with the trader pack: needing 7 of a resource sold 25 for 10 crystals
            // gives 7*10/25 = 2.8, rounded up to 3.
            var needCrystals = Mathf.CeilToInt((needResource * resourcePackOffer.price.Count) / (float)baseResource.Count);
            itemIcon.SetSprite(TagEnum.resource, resourcePack.iconName());
            itemsCount.text = $"X {needResource}";
            buttonText.text = needCrystals.ToString();

            var offer = new ResourceOffer()
            {
                target = new UpgradeResource() { count = needResource, color = resourcePack.color, type = resourcePack.type },
                priceAcorn = new Acorn(needCrystals)
            };

            connectionCollector.Add(processButton.ClickStream("TapButton").Listen(
                () =>
                {
                    // The crystal balance is read at click time, not when the window was filled.
                    if (needCrystals > primalBody.acorn.value)
                    {
                        PopupController.Show(PopupType.NotEnoughCrystals, new Acorn(0));
                    }
                    else
                    {
                        primalBody.traderController.ApplyPartialResourceOffer(offer, card);
                        Hide();
                    }
                })
            );
        }
    }
