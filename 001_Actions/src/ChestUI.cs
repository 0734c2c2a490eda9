/*
 * Drives one chest slot widget. Fill first resets every shared element, then shows the texts,
 * sprites, timer and animator trigger that match the slot status and, for a filled slot, the
 * chest's own status. Long-lived bindings go into the inherited connections, while per-state ones
 * go into temporaryConnections, which OnRecycle and the screen's binder clear. slotStatus keeps
 * the status from the previous Fill, so the Empty case can tell whether it follows a bought slot.
 * OnDisable and OnEnable carry the animator state across deactivation.
 */
using System;
using System.Linq;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Отображение сундука
/// </summary>
public class ChestUI :
  AbstractGameObject
{
  public Button openButton;
  public Text  headerText;
  /// <summary> Таймер открытия </summary>
  public Text            timerText;
  public Text            priceText;
  public Text            statusText;
  public Image           chestImage;
  public Image           bgImage;
  public Image           priceBg;
  public Image           freeImage;
  public GameObject      timerContent;
  public RectTransform   content;
  public GameObject      price;
  private AnimatorStateInfo animState;
  [NotNull]
  public  Animator       animator;
  public  Vector3        pricePosition;
  public  Vector3        pricePostitionWithEnergy;
  /// <summary> Local connection collector </summary>
  public readonly ConnectionCollector temporaryConnections = new ConnectionCollector();
  public          string              id;

  /// <summary>
  /// Кэшированный статус
  /// </summary>
  public ChestStatus cachedStatus;
  /// <summary>
  /// Status passed to the previous Fill; the Empty case reads it before it is overwritten at the
  /// end of Fill.
  /// </summary>
  public ChestSlotStatus slotStatus;

  public void OnEnable()
  {
    // Replays the state saved on the last disable, so a slot that is hidden and shown again
    // resumes its animation instead of starting from the default state.
    animator.Play(animState.shortNameHash);
  }

  public void OnDisable()
  {
    animState = animator.GetCurrentAnimatorStateInfo(0);
  }

  /// <summary>
  /// Заполнить UI из состояния.
  /// </summary>
  public void Fill(ChestSlotStatus newStatus, ChestStored chest = null, Chest prototype = null)
  {
    // Resets to a neutral layout: header on, and timer, price, status and free badge off. Each
    // case below turns on only what it needs.
    headerText.text = string.Empty;
    ReactiveUI.SetActiveSafe(headerText, true);
    ReactiveUI.SetActiveFast(timerContent, false);
    ReactiveUI.SetActiveFast(price,        false);
    ReactiveUI.SetActiveFast(chestImage.gameObject, true);
    ReactiveUI.SetActiveSafe(statusText,   false);
    ReactiveUI.SetActiveSafe(freeImage,    false);

    // These defaults hold for every case except Fill, which replaces them with the chest's status
    // and id.
    cachedStatus = ChestStatus.InProgress;
    id           = string.Empty;

    switch (newStatus)
    {
      case ChestSlotStatus.Empty:
        Localization.Localize(headerText, "chest.empty");
        SpriteProviderExtensions.SetSprite(chestImage, TagEnum.campaign, "icon_chest_empty");

        // The trigger is chosen from the previous status: an Empty slot that was NeedBuy just
        // before plays "buy", and any other plays "idle".
        if (slotStatus != ChestSlotStatus.NeedBuy)
        {
          animator.SetTrigger("idle");
        }
        else
        {
          animator.SetTrigger("buy");
        }
        break;

      case ChestSlotStatus.Free:
        openButton.interactable = true;

        if (chest == null)
        {
          ReactiveUI.SetActiveSafe(headerText, false);
          SpriteProviderExtensions.SetSprite(chestImage, TagEnum.campaign, "icon_chest_empty");
          ReactiveUI.SetActiveSafe(timerContent, true);
          ReactiveUI.SetActiveSafe(statusText,   true);
          Localization.Localize(statusText, "chest.free");
          // Countdown to the next free chest, recomputed on each globalTime change as freeOpenTime
          // minus now. It is kept in connections, so clearing temporaryConnections does not stop
          // it.
          connections.add = primalBody.globalTime.Bind(time => timerText.text = Utils.FormatDateTime(primalBody.freeOpenTime.value - primalBody.GetNow()));
          animator.SetTrigger("idle_timer");
        }
        else
        {
          // The prototype argument is replaced by the lookup from the chest id before the sprite
          // is set.
          prototype = primalBody.chestController.GetChestPrototype(chest.id);
          SetImageSprites(chest, prototype);
          Localization.Localize(headerText, "chest.open");
          ReactiveUI.SetActiveSafe(freeImage, true);
          animator.SetTrigger("ready_idle");
        }
        break;

      case ChestSlotStatus.Fill:
        // This case needs a non-null chest and prototype, because both are dereferenced directly.
        // cachedStatus and id then mirror the chest.
        SetImageSprites(chest, prototype);
        openButton.interactable = true;
        cachedStatus = chest.Status(primalBody).value;
        id           = chest.id;

        switch (chest.Status(primalBody).value)
        {
          case ChestStatus.Lock:
            ReactiveUI.SetActiveSafe(headerText, true);
            Localization.Localize(headerText, "lockedChest");
            // The cost is read once here; nothing in this case refreshes it later.
            priceText.text = chest.GetCostUI(primalBody).ToString();
            ReactiveUI.SetActiveSafe(statusText, true);
            ReactiveUI.SetActiveSafe(priceBg,    true);
            ReactiveUI.SetActiveSafe(timerContent, false);
            Localization.Localize(statusText, "chest.inProgress.skip");
            animator.SetTrigger("lock_idle");
            break;

          case ChestStatus.InProgress:

            ReactiveUI.SetActiveSafe(price,        true);
            ReactiveUI.SetActiveSafe(headerText,   false);
            ReactiveUI.SetActiveSafe(statusText,   true);
            ReactiveUI.SetActiveSafe(priceBg,      true);
            Localization.Localize(statusText, "chest.inProgress.skip");
            ReactiveUI.SetActiveSafe(timerContent, true);
            // Recomputes the cost text on each change of now, and is dropped with the other
            // per-state bindings.
            temporaryConnections.add = primalBody.now.OnChanged(() => priceText.text = chest.GetCostUI(primalBody).ToString());

            // While a GiveChest command is queued, the timer trigger is pushed through the command
            // queue instead of being set at once.
            if (GameController.instance.commandQueue.Any(val => val is GiveChest))
            {
              GameController.instance.PushCommand(new PlayAnimatorTriggerMenu(animator, "idle_timer", MenuCategory.None, 0f, 0f), true, false);
            }
            else
            {
              animator.SetTrigger("idle_timer");
            }

            break;

          case ChestStatus.Ready:
            ReactiveUI.SetActiveSafe(headerText, true);
            Localization.Localize(headerText, "chest.open");
            break;
        }
        break;

      case ChestSlotStatus.NeedBuy:
        ReactiveUI.SetActiveSafe(price, true);
        Localization.Localize(headerText, "chest.add");
        priceText.text = "500";
        ReactiveUI.SetActiveSafe(priceBg, false);
        SpriteProviderExtensions.SetSprite(chestImage,  TagEnum.campaign, "icon_chest_extra_slot");
        animator.SetTrigger("buy_attention");
        break;

      default:
        // Any status outside the four handled values throws before slotStatus is updated, so the
        // old value stays.
        throw new ArgumentOutOfRangeException(nameof(newStatus), newStatus, null);
    }

    // Saved last, so the Empty case above still sees the previous status.
    slotStatus = newStatus;
  }

  private void SetImageSprites(ChestStored chest, Chest prototype)
  {
    // The sprite name is the prototype icon plus "_small", so an icon "wood" becomes "wood_small".
    // The returned binding is kept in connections.
    connections.add = SpriteProviderExtensions.SetSprite(chestImage, TagEnum.campaign, $"{prototype.icon}_small");
  }

  public override void OnRecycle()
  {
    // Only the per-state bindings are dropped here; connections is not touched.
    temporaryConnections.DisconnectAll();
  }
}
