/*
 * Info window for a weapon card. Each FillBase call drops earlier subscriptions, wires the close
 * button to Hide, and fills name, description and weapon icon from the card info.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System;
using Facebook.Unity;
using Random = UnityEngine.Random;


public class WeaponInfoWindow : BaseInfoWindow
{
  public Text upgradeCost;
  public Image upgradeRes;
  public Button upgradeButton;
  public Button closeButton;
  public Text lvlCounter;
  public Text damageText;

  public Text dublicateCount;

  public override void FillBase(CardContainerBase info)
  {
    // Dropping earlier connections first keeps repeated fills from stacking Hide listeners.
    connectionCollector.DisconnectAll();
    // closeStream is created once; the Hide listener is added on every fill.
    if (closeStream == null)
    {
      closeStream = closeButton.ClickStream("TapButton");
    }
    connectionCollector.add = closeButton.ClickStream("TapButton").Listen(Hide);

    name.SetContent(info.name);
    description.SetContent(info.filledDescription);
    name.SetContent(info.name);
    description.SetContent(info.filledDescription);
    icon.SetSprite(TagEnum.weapon_card, info.iconName);
  }
}
