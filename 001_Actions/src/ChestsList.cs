/*
 * Builds the chest screen. Fill sorts the player's chest slots and links them to reused ChestUI
 * views through the grid, binding each view to its slot status. A status change clears the view's
 * per-state bindings and routes to FreeChestFill, ExistingChestFill or a direct ChestUI.Fill,
 * which add fresh timers, click handlers and animations. Show refills only when the requested
 * state id differs from cachedState, and Refresh clears that id to force a rebuild. ShowNewChest
 * is a coroutine that flies a large chest image onto a slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Экран сундуков
/// </summary>
public class ChestsList :
  MenuScreen
{
  /// <summary>
  /// Overlay animator and image used only by ShowNewChest; the overlay is switched on for the
  /// flight and off at its end.
  /// </summary>
  public Animator      chestAppearAnimation;
  public RectTransform chestAppearingTransform;
  public Image         chestAppearingImage;
  public AbstractGrid  grid;

  /// <summary>
  /// Строковый Id, по которому синхронизируется экран
  /// </summary>
  [NotNull]
  public string cachedState { get; private set; }

  /// <summary>
  /// Список состояний
  /// </summary>
  private List<ChestSlot> statusList;

  /// <summary>
  /// Last shown instance, set in both Awake and Show.
  /// </summary>
  public static ChestsList inst;
  /// <summary>
  /// Set in Fill before the grid binder runs, which is what lets ExistingChestFill use it.
  /// </summary>
  private       ChestController chestController;

  private void Awake()
  {
    inst = this;
  }

  /// <summary>
  /// Видимость списка сундуков
  /// </summary>
  public override void Show(bool state, string id = "")
  {
    inst = this;
    // An empty id falls back to the cached one, and if that is empty too, a fresh GUID forces a
    // refill. For example, after Refresh, Show(true) finds "" twice, so the GUID never equals
    // cachedState and Fill runs.
    id   = !string.IsNullOrEmpty(id) ? id : cachedState;
    var newState = !string.IsNullOrEmpty(id) ? id : Utils.GetGUID();
    gameObject.SetActive(state);

    // Hiding never refills and never changes cachedState. Showing again with the same id only
    // activates the object.
    if (state && cachedState != newState)
    {
      Fill();
      cachedState = newState;
    }
  }

  public void Fill()
  {
    // Sorts by slot status value, then puts Ready first, then InProgress first, because false
    // orders before true. For example, with two filled slots holding a Lock chest and a Ready
    // chest, the Ready one gets key false and the Lock one true, so Ready comes first. Slots
    // without a chest get false on both keys.
    statusList =
      primalBody.chestSlotStatus
                .OrderBy(val => val.status.value)
                .ThenBy(val => val.chest != null && val.chest.Status(primalBody).value != ChestStatus.Ready)
                .ThenBy(val => val.chest != null && val.chest.Status(primalBody).value != ChestStatus.InProgress)
                .ToList();

    chestController = GameController.instance.primalBody.chestController;

    // The grid reuses views, so the binder clears both collectors before rebinding a view to its
    // new slot.
    grid.Link(
      statusList,
      "Prefabs/UI/Chest/Chest",
      (s, v) =>
      {
        var view = v.GetComponent<ChestUI>();
        view.connections.DisconnectAll();
        view.temporaryConnections.DisconnectAll();
        // Runs on each status change. Dropping temporaryConnections first stops the previous
        // state's timers and click handlers.
        view.connections.add = s.status.Bind(val =>
                                           {
                                             view.temporaryConnections.DisconnectAll();
                                             if (val == ChestSlotStatus.Free)
                                             {
                                               FreeChestFill(view, s);
                                               // Added after the first FreeChestFill call, because
                                               // that call clears temporaryConnections on entry.
                                               view.temporaryConnections.add = s.changed.Listen(() => FreeChestFill(view, s, true));
                                             }

                                             if (val == ChestSlotStatus.NeedBuy)
                                             {
                                               view.Fill(ChestSlotStatus.NeedBuy);
                                               // Buying a slot opens the purchase popup for this
                                               // slot.
                                               view.temporaryConnections.add = view.openButton.BindClick(() => PopupController.Show<ChestSlot>(PopupType.ChestButSlot, s, true));
                                             }
                                             else if (val == ChestSlotStatus.Fill)
                                             {
                                               ExistingChestFill(s.chest, view);
                                             }
                                             else if (val == ChestSlotStatus.Empty)
                                             {
                                               view.Fill(ChestSlotStatus.Empty);
                                             }
                                           });
        Logger.Say("Chests refill");
      });
  }


  public IEnumerator ShowNewChest(ChestStored chest, int slot)
  {
    SoundManager.PlaySoundUI("GetChestBig");
    chestAppearAnimation.gameObject.SetActive(true);
    // The flight starts here in anchored coordinates. The tween below moves the image to the
    // slot's position shifted 85 units left, over 0.45 s after a 1.05 s delay.
    chestAppearingTransform.anchoredPosition = new Vector3(820, -400);
    chestAppearingImage.SetSprite(TagEnum.chest_ui, $"{primalBody.chestController.GetChestPrototype(chest.id).icon}_big");
    // This needs an element whose visibleIndex equals slot and which is a ChestUI; otherwise view
    // is null, and it is dereferenced on the next line.
    var view = grid.elements.FirstOrDefault(e => e.visibleIndex == slot) as ChestUI;
    view.animator.SetTrigger("idle");
    yield return new PlayAnimatorTriggerMenu(chestAppearAnimation, "appear", MenuCategory.Campaign | MenuCategory.Random, 0.3f, 1.2f,
      () => chestAppearingTransform.DOAnchorPos((view.GetComponent<RectTransform>().anchoredPosition) -
        new Vector2(85,0), 0.45f).SetDelay(1.05f));
    // The slot's own appear animation plays after the overlay's, and then the overlay is hidden.
    yield return new PlayAnimatorTriggerMenu(view.animator, "chest_appear", MenuCategory.None, 0f, 0.3f);
    chestAppearAnimation.gameObject.SetActive(false);
  }

  /// <summary>
  /// Пересоздать экран
  /// </summary>
  public void Refresh()
  {
    // Clearing the id makes the next Show pick a GUID and refill.
    cachedState = string.Empty;
    base.Show(false);

    // The screen reopens only when the current screen is Campaign or Random; anywhere else it
    // stays hidden until it is shown again.
    if (MainMenu.currentScreen.category == MenuCategory.Campaign ||
        MainMenu.currentScreen.category == MenuCategory.Random)
    {
      Show(true);
    }
  }

  private void ExistingChestFill([NotNull] ChestStored chest, ChestUI view)
  {
    var prototype = chestController.GetChestPrototype(chest.id);
    // With true, the handler runs at once for the current status and then on each change. prev
    // lets the Ready case tell a fresh transition from a repeat.
    view.connections.add = chest.Status(primalBody).BindHistoric((prev, st) =>
    {
      // Cleared before Fill, so the price binding that Fill adds for InProgress survives.
      view.temporaryConnections.DisconnectAll();
      view.Fill(ChestSlotStatus.Fill, chest, prototype);

      switch (st)
      {
        case ChestStatus.Lock:
          view.temporaryConnections.add = view.openButton.BindClick(() => PopupController.Show<ChestStored>(PopupType.ChestSkip, chest, true));
          break;

        case ChestStatus.InProgress:
          // Tutorial chests show their full open time from the prototype; other chests count down
          // to activateDate.
          view.temporaryConnections.add = primalBody.globalTime.Bind(time => view.timerText.text = Utils.FormatDateTime(chest.isTutorial ? TimeSpan.FromMinutes(primalBody.chestController.GetOpenTimeMinutes(prototype)) : chest.activateDate.value - primalBody.GetNow()));
          view.temporaryConnections.add = primalBody.globalTime.Bind(time => view.priceText.text = chest.GetCostUI(primalBody).ToString());
          view.temporaryConnections.add = view.openButton.BindClick(() => PopupController.Show<ChestStored>(PopupType.ChestSkip, chest, true));
          break;

        case ChestStatus.Ready:
          // A real transition to Ready plays "ready" through the command queue; otherwise only the
          // idle loop is set.
          if (prev != st)
          {
            GameController.instance.PushCommand(new PlayAnimatorTriggerMenu(view.animator, "ready", MenuCategory.Campaign | MenuCategory.Random, 0f, 0f), true, false);
          }
          else
          {
            view.animator.SetTrigger("ready_idle");
          }

          view.temporaryConnections.add = view.openButton.BindClick(() => ShowRewardsWindow(chest, view));
          break;
      }
    }, true);
  }

  public void ShowRewardsWindow(ChestStored chestStored, ChestUI view)
  {
    // The reward display runs as a queued command, not directly.
    GameController.instance.PushCommand(new ShowChestReward(chestStored, view), false, false);
  }

  private void FreeChestFill(ChestUI view, ChestSlot slot, bool setChest = false)
  {
    // This also drops the changed listener; the caller re-adds it after the first call, and it is
    // re-added here when this is called from that listener.
    view.temporaryConnections.DisconnectAll();
    // True when this is called from the changed listener. In that case the listener is re-added
    // and, if a chest is present, the "ready" animation is pushed.
    if (setChest)
    {
      view.temporaryConnections.add = slot.changed.Listen(() => FreeChestFill(view, slot, true));
    }

    if (slot.chest != null)
    {
      view.Fill(ChestSlotStatus.Free, slot.chest);
      if (setChest)
      {
        GameController.instance.PushCommand(new PlayAnimatorTriggerMenu(view.animator, "ready", MenuCategory.Campaign | MenuCategory.Random, 0f, 0f), true, false);
      }

      view.temporaryConnections.add = view.openButton.BindClick(() => ShowRewardsWindow(slot.chest, view));
      // Passing false skips the immediate call; the view is refilled when the status changes.
      view.temporaryConnections.add = slot.chest.Status(primalBody).BindHistoric((prev, st) =>
      {
        // Each later status change refills the free-slot view with the same chest.
        view.Fill(ChestSlotStatus.Free, slot.chest);
        if (st == ChestStatus.Ready)
        {
          if (prev != st)
          {
            GameController.instance.PushCommand(new PlayAnimatorTriggerMenu(view.animator, "ready", MenuCategory.Campaign | MenuCategory.Random, 0f, 0f), true, false);
          }
          else
          {
            view.animator.SetTrigger("ready_idle");
          }
        }
      }, false);
    }
    else
    {
      // With no chest yet, the view shows the free-chest countdown.
      view.Fill(ChestSlotStatus.Free);
    }
  }
}
