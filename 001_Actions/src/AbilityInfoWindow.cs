/*
 * Popup with an ability's details: mana cost, level, damage scaled by level, duplicate count, and
 * the upgrade cost with its affordability colour. Its upgrade and close buttons are also wired.
 * FillBase drops every earlier subscription first, so refilling the window with another card
 * leaves no old bindings. closeStream is created only once across fills.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AbilityInfoWindow : BaseInfoWindow
{
    public Text manaCost;
    public Text upgradeCost;
    public Image upgradeRes;
    public Button upgradeButton;
    public Button closeButton;
    public Text lvlCounter;
    public Text damageText;
    public Text dublicateCount;
    public override void FillBase(CardContainerBase info)
    {
        connectionCollector.DisconnectAll();
        if (closeStream == null)
            closeStream = closeButton.ClickStream("TapButton");

        var actualInfo = info as AbilityContainer;
        // Any other container type leaves the window empty of bindings because they were already
        // cleared above.
        if (actualInfo == null) return;
        connectionCollector += actualInfo.finalCost().Bind(f=>
        { 
            manaCost.text = Mathf.RoundToInt(f).ToString();
        });
        connectionCollector += actualInfo.state.level.Bind(val =>
        {
            lvlCounter.text = val + " lvl";
            
            var impl = actualInfo.implementation as DamageAbility;
            if (impl != null)
            {
                float dam = impl.damage.value;
                // Damage grows geometrically: base × weaponScalePerLevel^(level−1). For example,
                // base 10 with a scale of 1.1 at level 3 gives 10 × 1.21 = 12.1, while level 1
                // keeps the base value.
                dam *= (float)System.Math.Pow(GameController.instance.primalBody.gameData.battleDesign.weaponScalePerLevel, (actualInfo.state.level.value - 1));
                damageText.text = "damage : " + dam;
            }
        });
        connectionCollector += actualInfo.state.duplicates.Bind(val => { dublicateCount.text = "dublicateCount: " + val.ToString(); });
        connectionCollector += actualInfo.state.canUpgrade.Bind(val =>
        {
            upgradeButton.interactable = val;
        });
        connectionCollector += upgradeButton.ClickStream("TapButton").Listen(() =>
        {
            // The window closes only when LevelUp reports success. Otherwise it stays open.
            if (actualInfo.state.LevelUp())
                Hide();
        });
        connectionCollector += actualInfo.state.resourceNeededToUpgrade.Bind(val => 
		{
			upgradeCost.text = val.count.ToString ();
			// The cost turns red whenever Available(primalBody, 1) reports false.
			upgradeCost.color = val.Available(primalBody, 1) ? Color.white : Color.red;
		});
        connectionCollector += closeButton.ClickStream("TapButton").Listen(Hide);

        name.SetContent(info.name);
        connectionCollector += upgradeRes.SetSprite(TagEnum.resource, actualInfo.color + "_" + actualInfo.resType);
        description.SetContent(info.filledDescription);
        name.SetContent(info.name);
        description.SetContent(info.filledDescription);

        connectionCollector += icon.SetSprite(TagEnum.ability_card, info.iconName);
    }
}
