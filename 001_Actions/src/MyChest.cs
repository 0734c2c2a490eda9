/*
 * Popup that previews a chest. Fill sets the title and icon and sums the reward counts into card,
 * artefact and booster ranges, hiding any category that cannot drop. It wires the buttons and,
 * while the chest is unlocking, shows a live countdown. The connection collector is static, so all
 * instances share it, and Fill releases it first so bindings from an earlier chest stop updating.
 */
using System;
using System.Linq;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

public class MyChest : PopupWindow<ChestStored>
{
    public Text Title;
    public Text UnlockTime;
    public Button StartToUnlock;
    public Button closeButton;
    public Button OpenChest;
    public Button skipTimeButton;
    public EventTrigger bgEventTrigger;

    public GameObject cardsParent;
    public GameObject boostersParent;
    public GameObject artefactsParent;

    public Image chestIcon;
    public Text cardsText;
    public Text boostersText;
    public Text artefactsText;

    public override void Fill(ChestStored chest)
    {
        connections.Dispose();

        var primalBody = GameController.instance.primalBody;
        Title.text = chest.name;

        var dropList = chest.PreviewRewards(GameController.instance.primalBody).ToList();

        // Boosters are the Consumable entries. Minimums and maximums are summed separately, so
        // entries of 1–2 and 3–5 give 4–8.
        var boostersMin = dropList.Where(info => info.SpriteType == RewardInfoSpriteType.Consumable).Sum(info => info.minCount);
        var boostersMax = dropList.Where(info => info.SpriteType == RewardInfoSpriteType.Consumable).Sum(info => info.maxCount);

        var artefactsMin = dropList.Where(info => info.SpriteType == RewardInfoSpriteType.Resource).Sum(info => info.minCount);
        var artefactsMax = dropList.Where(info => info.SpriteType == RewardInfoSpriteType.Resource).Sum(info => info.maxCount);

        // Cards cover the Ability, Pet and Weapon reward types together.
        var cardsMin = dropList.Where(info => (info.SpriteType == RewardInfoSpriteType.Ability || info.SpriteType == RewardInfoSpriteType.Pet || info.SpriteType == RewardInfoSpriteType.Weapon)).Sum(info => info.minCount);
        var cardsMax = dropList.Where(info => (info.SpriteType == RewardInfoSpriteType.Ability || info.SpriteType == RewardInfoSpriteType.Pet || info.SpriteType == RewardInfoSpriteType.Weapon)).Sum(info => info.maxCount);

        // A category is shown only if its summed maximum is above zero.
        this.cardsParent.SetActive(cardsMax > 0);
        this.artefactsParent.SetActive(artefactsMax > 0);
        this.boostersParent.SetActive(boostersMax > 0);

        // First throws if GameData has no chest with this id. The icon sprite name is the
        // description's icon plus "_big".
        var chestDecription = GameData.instance.chests.First(val => val.id == chest.id);        
        connections.add = chestIcon.SetSprite(TagEnum.chest_ui, chestDecription.icon + "_big");
             
        cardsText.text = cardsMin.GetNumberRepresentation() + "-" + cardsMax.GetNumberRepresentation();
        artefactsText.text = artefactsMin.GetNumberRepresentation() + "-" + artefactsMax.GetNumberRepresentation();
        // Boosters show a single number when min equals max, so 3 and 3 show "3", not "3-3". The
        // other two categories always show a range.
        boostersText.text = boostersMin == boostersMax ? boostersMin.ToString() : boostersMin + "-" + boostersMax;

        // In this popup the unlock button only hides the popup.
        connections.add = StartToUnlock.ClickStream("TapButton").Listen(() => Hide());
        connections.add = closeButton.BindClick(() => Hide());

        // Opens the ChestSkip popup for this chest.
        connections.add = skipTimeButton.ClickStream("TapButton").Listen(() => {
            PopupController.Show(PopupType.ChestSkip, chest, true);
        });

        bgEventTrigger.OnPointerDown(() => Hide());

        // The countdown is bound only while the status is Unlocking. It is recomputed on each
        // change of now as activateDate minus now, so 10:00:00 minus 08:30:15 shows 01:29:45.
        connections.add = chest.Status(primalBody).WhateverBind((status, conns) => {
            if(status == ChestStatus.Unlocking)
                conns.add = primalBody.now.Bind(d => {
                    var t = chest.activateDate.value - d;
                    UnlockTime.text = string.Format("{0:00}:{1:00}:{2:00}", t.Hours, t.Minutes, t.Seconds);
                });
        });
    }

    static ConnectionCollector connections = new ConnectionCollector();
}

/// <summary>
/// Holds the icon, count text and slot object for a single reward entry.
/// </summary>
public class MyChestRewardPrefab : AbstractGameObject
{
    public Image Icon;
    public Text Count;
    public GameObject slot;
}
