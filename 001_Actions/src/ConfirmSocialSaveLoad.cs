/*
 * Popup that offers a local action, a remote action or cancel, with its texts and the three
 * callbacks taken from ConfirmSocialSaveLoadData. Each button runs its own callback and then opens
 * the Settings popup. All click subscriptions go into connectionCollector.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Синкнхронизация с соц. сетями
/// </summary>
public class ConfirmSocialSaveLoad :
  PopupWindow<ConfirmSocialSaveLoadData>
{
  public Button useLocal, useRemote, cancel;
  public Text titleText, descText;

  public override void Fill(ConfirmSocialSaveLoadData data)
  {
    titleText.text = data.title;
    descText.text  = data.desc;
    // This is the shared tail of every button: after the chosen callback, Settings is reopened
    // with an empty argument.
    Action closeAndOpenSettings = () => PopupController.Show<string>(PopupType.Settings, string.Empty, true);
    connectionCollector.add = useLocal.ClickStream("TapButton").Listen(() =>
                                                          {
                                                            // Callbacks are invoked without a check, so all
                                                            // three actions must be non-null.
                                                            data.actionLocal();
                                                            closeAndOpenSettings();
                                                          });
    connectionCollector.add = useRemote.ClickStream("TapButton").Listen(() =>
                                                           {
                                                             data.actionRemote();
                                                             closeAndOpenSettings();
                                                           });
    connectionCollector.add = cancel.ClickStream("TapButton").Listen(() =>
                                                        {
                                                          data.cancel();
                                                          closeAndOpenSettings();
                                                        });
  }
}

public class ConfirmSocialSaveLoadData
{
  public string desc;
  public Action actionLocal, actionRemote, cancel;
  public string title;

  /// <summary>
  /// Maps local and remote onto actionLocal and actionRemote; no argument is checked.
  /// </summary>
  public ConfirmSocialSaveLoadData(string title, string desc, Action local, Action remote, Action cancel)
  {
    this.title = title;
    this.desc = desc;
    actionLocal = local;
    actionRemote = remote;
    this.cancel = cancel;
  }
}
