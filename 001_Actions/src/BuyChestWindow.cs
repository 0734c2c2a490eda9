/*
 * Popup for buying a chest offer. Fill materializes the chest at the player's level and previews
 * its rewards. It sums the min and max counts into two groups: consumables as boosters, and
 * ability, pet and weapon rewards as cards. A group whose max is 0 is hidden. Affordability sets
 * the cost color; buying accepts the offer and opens the chest-reward popup, and otherwise the
 * not-enough-crystals popup is shown.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BuyChestWindow : PopupWindow<ChestOffer>
{
    public Image       chestIcon;
    public Image       costImage;
    public Text        chestName;
    public Text        costText;
    public Text        buyText;
    public Button      buyButton;
    public Button      closeButton;
    public GameObject    cardsParent;
    public GameObject    boostersParent;
    public Text        cardsText;
    public Text        boostersText;

    public override void Fill(ChestOffer offer)
    {
        // The same materialized chest instance is later handed to the reward popup, so the preview
        // and the shown reward share one object.
        ChestStored chest = offer.target.Materialize();

        chest.SetLevel(primalBody.level.value);

        Localization.Localize(buyText, "buy", LocalizationDataType.ui);

        List<RewardInfo> rewards      = chest.PreviewRewards(GameController.instance.primalBody).ToList();

        int boosterMinCount = rewards.Where(info => info.SpriteType == RewardInfoSpriteType.Consumable).Sum(info => info.minCount);
        int boosterMaxCount = rewards.Where(info => info.SpriteType == RewardInfoSpriteType.Consumable).Sum(info => info.maxCount);

        int cardMinCount = rewards.Where(info => info.SpriteType == RewardInfoSpriteType.Ability 
        || info.SpriteType == RewardInfoSpriteType.Pet
        || info.SpriteType == RewardInfoSpriteType.Weapon).Sum(info => info.minCount);
        int cardMaxCount = rewards.Where(info => info.SpriteType == RewardInfoSpriteType.Ability      
                                                 || info.SpriteType == RewardInfoSpriteType.Pet 
                                                 || info.SpriteType == RewardInfoSpriteType.Weapon).Sum(info => info.maxCount);

        cardsParent.SetActive(cardMaxCount > 0);
        boostersParent.SetActive(boosterMaxCount > 0);

        // First throws if no chest data has this chest's id.
        var  chestData = GameData.instance.chests.First(val => val.id == chest.id);
        connectionCollector.Add(chestIcon.SetSprite(TagEnum.chest_ui, chestData.icon + "_big"));
        chestName.text        = chestData.name;
        // A range shows as "min-max" only when the two differ: min 2 and max 4 give "2-4", while 3
        // and 3 give "3".
        cardsText.text      = cardMinCount != cardMaxCount       ? (cardMinCount + "-" + cardMaxCount) : cardMinCount.ToString();
        boostersText.text   = boosterMinCount != boosterMaxCount ? (boosterMinCount + "-" + boosterMaxCount) : boosterMinCount.ToString();

        costText.text       = offer.priceAcorn.ToString();

        // Checked once for display only; the click handler checks again when tapped.
        bool cost = offer.price.Available(primalBody, 1);

        costText.color      = cost ? Color.white : Color.red;

        costImage.SetBlackAndWhite(cost ? 0 : 1);

        connectionCollector.Add(buyButton.ClickStream("TapButton").Listen(() =>
        {
            if (offer.price.Available(primalBody, 1))
            {
                primalBody.traderController.Accept(offer);

                PopupController.Show<ChestStored>(PopupType.ChestReward, chest);
            }
            else
            {
                PopupController.Show<Acorn>(PopupType.NotEnoughCrystals, new Acorn(0));//предупреждение
            }
        }));

        closeButton.ClickStream("TapButton").Listen(Hide);
    }
}
