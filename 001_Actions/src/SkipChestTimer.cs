/*
 * Fills a popup for one stored chest that offers to start unlocking it, or to skip its timer for a
 * cost. Fill reads the chest's reward preview to get card and consumable ranges. It sets the
 * button layout and text from whether a chest may be activated now and from the chest's status,
 * and binds a ticking countdown for a running chest. The skip button either activates a locked
 * chest or pays to open it at once. The icon, countdown and skip-button subscriptions go into
 * connectionCollector.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class SkipChestTimer : PopupWindow<ChestStored>
{
    [SerializeField] public Image chestIcon;
    [SerializeField] public Image costImage;
    [SerializeField] public Text chestName;
    [SerializeField] public Text timerText;
    [SerializeField] public Text costText;
    [SerializeField] public Text openNowText;
    [SerializeField] public Text cardTitle;
    [SerializeField] public Text boosterTitle;
    [SerializeField] public Text buttonTimeText;
    [SerializeField] public Text anotherChestInProgressText;
    [SerializeField] public Button skipTimerButton;
    [SerializeField] public Button closeButton;
    [SerializeField] public GameObject cardsParent;
    [SerializeField] public GameObject boostersParent;
    [SerializeField] public Text cardsText;
    [SerializeField] public Text boostersText;
    

    public override void Fill(ChestStored chest)
    {
        var controller = primalBody.chestController;
        Localization.Localize(cardTitle, "chest.inProgress.cards", LocalizationDataType.ui);
        Localization.Localize(boosterTitle, "chest.inProgress.consumable", LocalizationDataType.ui);
        Localization.Localize(anotherChestInProgressText, "anotherChestInProgress", LocalizationDataType.ui);
	    var rewards = chest.PreviewRewards(GameController.instance.primalBody).ToList();
        // Cards count as Ability, Pet and Weapon previews. Each range is the sum of the previews'
        // min and max counts, and a section whose max is 0 is hidden.
        var minBooster = rewards.Where(info => info.SpriteType == RewardInfoSpriteType.Consumable)
            .Sum(info => info.minCount);
        var maxBooster = rewards.Where(info => info.SpriteType == RewardInfoSpriteType.Consumable)
	        .Sum(info => info.maxCount);
        var minCards = rewards.Where(info => 
	        info.SpriteType == RewardInfoSpriteType.Ability ||
	        info.SpriteType == RewardInfoSpriteType.Pet ||
	        info.SpriteType == RewardInfoSpriteType.Weapon)
	        .Sum(info => info.minCount);
        var maxCards = rewards.Where(info =>
	            info.SpriteType == RewardInfoSpriteType.Ability ||
	            info.SpriteType == RewardInfoSpriteType.Pet ||
	            info.SpriteType == RewardInfoSpriteType.Weapon)
	        .Sum(info => info.maxCount);
	    
	    cardsParent.SetActive(maxCards > 0);
	    boostersParent.SetActive(maxBooster > 0);
	    
        var prototype = GameData.instance.chests.First(val => val.id == chest.id);
        connectionCollector.add = chestIcon.SetSprite(TagEnum.chest_ui, prototype.icon + "_big");
        chestName.text = prototype.name;
	    // Min 3 and max 5 show "3-5"; equal counts show one number.
	    cardsText.text = minCards != maxCards ? minCards + "-" + maxCards :  minCards.ToString(); 
	    boostersText.text = minBooster != maxBooster ? minBooster + "-" + maxBooster :  minBooster.ToString();
        var protoChest = GameData.instance.chests.FirstOrDefault(val => val.id == chest.id);
        var state = chest.Status(primalBody).value;
	    var available = controller.IsAvaiableToActivate();
	    var rect = skipTimerButton.GetComponent<RectTransform>();
	   
	    // With a free activation slot the button sits centred and the cost text is hidden;
	    // otherwise the button shifts to x 220 beside the cost.
	    rect.anchoredPosition = new Vector2(available ? 0 : 220, 110);
	    costText.SetActiveSafe(!available);
	    
	    if (available)
	        openNowText.text = Localization.GetLocale("unlockChest", LocalizationDataType.ui);
        else if (state == ChestStatus.InProgress && !chest.isTutorial)
            openNowText.text = Localization.GetLocale("chest.inProgress.skip", LocalizationDataType.ui);
        else
            openNowText.text = Localization.GetLocale("openPaidChest", LocalizationDataType.ui);

	    buttonTimeText.SetActiveSafe(available);
	    timerText.SetActiveSafe(state == ChestStatus.InProgress);
        anotherChestInProgressText.SetActiveSafe(!available && state == ChestStatus.Lock);
        // A locked chest shows its skip cost and full open time. The time goes on the button when
        // the chest can be started, otherwise into the timer text as hh:mm:ss. Tutorial chests
        // take cost and time from the controller using the prototype.
        if (state == ChestStatus.Lock)
        {
	        costText.text = chest.isTutorial ? controller.GetSkipCost(protoChest).ToString() : chest.GetSkipCost(primalBody).ToString();
	        var ts = TimeSpan.FromMinutes(controller.GetOpenTimeMinutes(protoChest));
	        
	        if (available)
		        buttonTimeText.text = Utils.FormatDateVeryShort(ts);
	        else
		        timerText.text = $"{ts.Hours:00}:{ts.Minutes:00}:{ts.Seconds:00}";
        }
        else if (state == ChestStatus.InProgress)
        {
            // On each tick of the body's clock the remaining time is redrawn. A non-tutorial chest
            // whose activate date has passed closes the popup; otherwise the cost text is
            // refreshed.
            connectionCollector.add = primalBody.now.Bind(time =>
                {
                    var ts = chest.isTutorial ? TimeSpan.FromMinutes(controller.GetOpenTimeMinutes(protoChest)) : chest.activateDate.value - time;
                    timerText.text = string.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
                    if (chest.activateDate.value <= primalBody.GetNow() && !chest.isTutorial)
                    {
                        Hide();
                        return;
                    }
                    costText.text = chest.GetCostUI(primalBody).ToString();
                }
            );
        }

        connectionCollector.add = skipTimerButton.ClickStream("TapButton").Listen(() =>
        {
	        // The status is re-read on click: a locked chest with a free slot is started, the
	        // chest list is refilled and the popup closes. Otherwise the skip cost is taken now. A
	        // successful skip opens the reward popup, a failed one shows the crystals popup with
	        // that cost, and the popup closes either way.
	        if (chest.Status(primalBody).value == ChestStatus.Lock && controller.IsAvaiableToActivate())
	        {
		        controller.TryActivateChest(chest);
		        ChestsList.inst.Fill();
		        Hide();
		        return;
	        }
	        var cost = chest.GetSkipCost(primalBody);
            if (chest.TrySkip(primalBody, cost))
            {
                PopupController.Show(PopupType.ChestReward, chest);
            }
            else
            {
	            PopupController.Show(PopupType.NotEnoughCrystals, new Acorn(cost));
            }
            Hide();
        });
        closeButton.ClickStream("TapButton").Listen(() => Hide());
    }
}
