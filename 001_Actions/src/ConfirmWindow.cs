/*
 * Yes/no popup. Fill sets the title and description and localizes the button labels. It routes yes
 * to actionYes, while no and close both go to actionNo, and Send then signals closed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Окно подтверждения действий
/// </summary>
public class ConfirmWindow :
  PopupWindow<ConfirmData>
{
  public Button yesButton, noButton, closeButton;
  public Text titleText, descText, yesText, noText;

  public override void Fill(ConfirmData data)
  {
    titleText.text = data.title;
    descText.text  = data.desc;
    Localization.Localize(yesText, "button_yes");
    Localization.Localize(noText,  "button_no");
    connectionCollector.add = yesButton.ClickStream("TapButton").Listen(() => Send(true, data));
    connectionCollector.add = noButton.ClickStream("TapButton").Listen(() => Send(false, data));
    connectionCollector.add = closeButton.ClickStream("TapButton").Listen(() => Send(false, data));
  }

  /// <summary>
  /// Runs exactly one callback and then sends closed. Both actions are called without a null check.
  /// </summary>
  private void Send(bool result, ConfirmData data)
  {
    if (result)
    {
      data.actionYes();
    }
    else
    {
      data.actionNo();
    }

    closed.Send();
  }
}

public class ConfirmData
{
  public string desc;
  public Action actionYes, actionNo;
  public string title;

  public ConfirmData(string title, string desc, Action yes, Action no)
  {
    this.title = title;
    this.desc  = desc;
    actionYes  = yes;
    actionNo    = no;
  }
}
