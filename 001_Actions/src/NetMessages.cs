/*
 * Defines the messages exchanged with the server. Plain NetMessage subclasses only carry fields.
 * SyncMessage subclasses also implement Do, which applies the same change to a PrimalBody.
 * NetMessage.Send stamps the local game time, logs the message as JSON and passes it to the server
 * controller; it does nothing when the server is disabled. Most Do methods read tuning values from
 * game data, check a flag, counter or payment, apply a reward or cost, then update flags and send
 * analytics or popups.
 */
using System;
using System.Linq;
using UnityEngine;

public class PurchaseMessage : NetMessage {
  public string itemId;
  public string purchaseToken;
  public string receipt;
}

public class PurchaseResponse : NetMessage {
  public PurchaseResult purchaseResult;
  public string purchaseToken;
  public string itemId; //айди товара(например gemPack_1)
  public string receipt;
}

public class SyncApplyPartialResourceOffer : SyncMessage {
  public int needResourceCount;
  public UpResourceType resType;
  public CollorType resColor;

  /// <summary>
  /// Buys only part of a trader resource offer, pricing it in proportion. For example, an offer of
  /// 100 units for 30 acorns and a need of 25 gives Ceiling(25 * 30 / 100f) = Ceiling(7.5) = 8
  /// acorns.
  /// </summary>
  public override void Do(PrimalBody body) {
    var res = new UpgradeResource(needResourceCount, resType, resColor);
    // Offers are matched by the string form of the ware against the requested resource, so amount,
    // type and colour all take part in the match.
    var offer = body.traderController.resources.FirstOrDefault(val => val.ware.ToString() == res.ToString());

    var originalRes = offer.ware as UpgradeResource;
    var needAcorn = (int) Math.Ceiling(needResourceCount * offer.price.Count / (float) originalRes.Count);
    var part = new ResourceOffer {
      target = res,
      priceAcorn = new Acorn(needAcorn)
    };

    // The resource is granted only when payment succeeds; otherwise the exception aborts the sync.
    if (part.price.Pay(body))
      part.ware.Apply(body, 1);
    else
      throw new SyncApplyPartialResourceOfferException();
  }
}

public class SyncApplyPartialResourceOfferException : Exception {}

public class LinkResponse : NetMessage {
  public LinkResult linkResult;
  public int alreadyExistLevel;
  public string alreadyExistName;
  public string lastActivity;

  public LinkResponse(LinkResult LinkResult) {
    linkResult = LinkResult;
  }

  public LinkResponse() {}

  public LinkResponse(LinkResult LinkResult, int alreadyExistLevel, string alreadyExistName, string lastActivity) {
    linkResult = LinkResult;
    this.alreadyExistLevel = alreadyExistLevel;
    this.alreadyExistName = alreadyExistName;
    this.lastActivity = lastActivity;
  }
}

public class SetNameMessage : NetMessage {
  public string nick;
}

public class SyncVkJoinGroupReward : SyncMessage {
  public int groupId;
  public string loginType;

  public const int VK_GROUP_ID = 78616012;
  public const int BEAR_GROUP_ID = 149476080;

  /// <summary>
  /// Each group rewards at most once: the reward applies only while that group's joined flag is
  /// false, and the flag is set right after.
  /// </summary>
  public override void Do(PrimalBody body) {
    if (
      (groupId == VK_GROUP_ID && !body.isJoinSocialGroup.value)
              || (groupId == BEAR_GROUP_ID && !body.isJoinBearGroup.value)) {
      var reward = new Acorn(body.gameData.battleDesign.joinReward);
      reward.Apply(body, 1);
      if (groupId == VK_GROUP_ID)
        body.isJoinSocialGroup.value = true;
      if (groupId == BEAR_GROUP_ID)
        body.isJoinBearGroup.value = true;
      AnalyticsUtils.Crystals(
        string.Empty,
        CrystalActionType.get,
        reward.Count,
        "social",
        groupId == VK_GROUP_ID ? "join_group_vk" : "join_group_us",
        loginType,
        ComeType.income);
      PopupController.Show<CongratulationsInfo>(PopupType.Congratulations,
        new CongratulationsInfo {
          header = "congrats.text",
          desc = "join.reward.text",
          count = reward.count.ToString(),
          buttonText = "button_ok",
          icon = "gem_pack_01",
          tag = TagEnum.shop
        });
    }
  }
}

public class SyncVkInviteReward : SyncMessage {
  public string loginType;

  public override void Do(PrimalBody body) {
    // Invite rewards stop once the received count reaches inviteMaxCount; each reward raises the
    // count by one.
    if (body.receivedRewardForInvite.value < GameData.instance.battleDesign.inviteMaxCount) {
      var count = GameData.instance.battleDesign.inviteReward;
      var reward = new Acorn(GameData.instance.battleDesign.inviteReward);
      reward.Apply(body, 1);
      body.receivedRewardForInvite.value++;
      AnalyticsUtils.Crystals(
        string.Empty,
        CrystalActionType.get,
        count,
        "social",
        "invite",
        loginType,
        ComeType.income);
      PopupController.Show<CongratulationsInfo>(PopupType.Congratulations,
        new CongratulationsInfo {
          header = "congrats.text",
          desc = "invite.reward.text",
          count = count.ToString(),
          buttonText = "button_ok",
          icon = "gem_pack_01",
          tag = TagEnum.shop
        });
    }
  }
}

public class PetBattleRewardMessage : SyncMessage {
  public int slotId;

  public override void Do(PrimalBody body) {
    // First throws when no slot has this numeric id; the cast gives null for a slot that is not a
    // RandomLevelSlot.
    var petSlot =
          body.randomMapController.levelSlots.First(s => slotId == s.GetDesc().numericId) as
            RandomLevelSlot;
    // A slot with no pending reward or no resources is left untouched, so a repeated message has
    // no effect.
    if (!petSlot.haveReward.value || petSlot.resources == null) {
      body.logger.Log("apply reward fuck " + petSlot.haveReward.value + " " + petSlot.resources, false);
      return;
    }

    if (!body.tutorialCustomTrigger.endPetBattleTutorial.value)
      body.tutorialCustomTrigger.endPetBattleTutorial.value = true;

    // Analytics reads the resources before they are cleared below, so this order matters.
    petSlot.resources.Apply(body);
    AnalyticsUtils.Resources(
      "random_node",
      ResourceActionType.random_map,
      petSlot.resources.content.ToString(),
      petSlot.resources.content.Count,
      "RandomLevel",
      "friend",
      ComeType.income);
    petSlot.root.recievedChestStream.Send(GameMode.Random, petSlot.chest);
    // Clearing the flag, resources and chest before signalling getReward marks the reward as used.
    petSlot.haveReward.value = false;
    petSlot.resources = null;
    petSlot.chest = null;

    petSlot.getReward.Send(true);
  }
}

public class TrySkipLevelReload : NetMessage {
  public int slotId;
}

public class TrySkipPetFight : SyncMessage {
  public int slotId;

  public bool free;

  public override void Do(PrimalBody body) {
    body.logger.Log("Skipping chest", false);
    // First throws when no slot matches, so the null check below only catches slots of another
    // type.
    var petSlot = body.randomMapController.levelSlots.First(s => slotId == s.GetDesc().numericId) as RandomLevelSlot;
    if (petSlot == null) {
      body.logger.Log("Slot is null!", false);
      return;
    }

    // A free skip costs 0; otherwise the price depends on the slot's remaining time. CheckPay runs
    // first, so an unaffordable skip returns before anything changes.
    var cost = new Acorn(free ? 0 : petSlot.GetPetSkipCostByTime());
    if (!cost.CheckPay(body))
      return;
    cost.Pay(body);
    petSlot.petFightResult.Send(new PetFightResultData(true, true));
    AnalyticsUtils.Crystals(
      petSlot.petId.value,
      CrystalActionType.speed_up,
      cost.count,
      "friend_fight",
      string.Empty,
      petSlot.collor.ToString(),
      ComeType.decome);
  }
}

public class SendPetToBattle : NetMessage {
  public int slotId;
  public string petId;
}

public class BuildSetCardMessage : NetMessage {
  public int buildId;

  public CardType cardType;

  public int slotId;

  public string ability;
}

public class BuildSwapCards : NetMessage {
  public int buildId;

  public CardType cardType;
  public long from;
  public long to;
}

public class RefreshRandomMap : SyncMessage {
  public override void Do(PrimalBody body) {
    body.randomMapController.Refresh();
  }
}

public class BuyChestMessage : NetMessage {
  public string id;
}

public class BuyBoosterMessage : NetMessage {
  public string id;
}

public class BuyCardMessage : NetMessage {
  public string cardId;
  public int count;
}

public class BuyResourceMessage : NetMessage {
  public UpResourceType upResourceType;
  public CollorType collorType;
}

public class BuyStockMessage : NetMessage {
  public string stockId;
}

public class SkipQuestFreeMessage : NetMessage {
  public string questId;
}

public class SkipQuestDonateMessage : NetMessage {
  public string questId;
}

public class TutorFreeChestOpenMessage : NetMessage {
  public int index;
}

public class SilverChestTutorialCrystalls : NetMessage {}

public class SyncFreeSkipQuest : SyncMessage {
  public string id;

  public override void Do(PrimalBody body) {
    var quest = body.questController.quests.First(q => q._id == id);
    body.logger.Log(
      "Free skip quest " + body.questController.currentlySkipping.value + " " + quest.state.value,
      false);
    // A free skip is refused while another skip is running or when the quest is already complete.
    if (body.questController.currentlySkipping.value || quest.state.value == QuestProgress.Complete)
      return;

    // Quest type 0 uses the simple cancel time; every other type uses the advanced one.
    var newSkipTimer = new QuestTimer(
      id,
      quest.questType,
      (int) quest.questType == 0
        ? GameData.instance.battleDesign.questCancelTimeSimple
        : GameData.instance.battleDesign.questCancelTimeAdvanced,
      true);
    // Start time is in seconds since 1970 from the body's clock; SyncQuestSkipTimer later compares
    // against it.
    newSkipTimer.skipStartTime = Utils.TotalSecondsSince1970(body.GetNow());
    body.questController.pendingQuests.Add(newSkipTimer);
    quest.ToSleep();
  }
}

public class SyncQuestSkipTimer : SyncMessage {
  public string skipTimerId;

  public override void Do(PrimalBody body) {
    var timer = body.questController.pendingQuests.FirstOrDefault(t => t.id == skipTimerId);
    if (timer != null) {
      // Remaining time is clamped at 0. For example, with a start of 1000, a duration of 300 and
      // now at 1350, it is Max(-50, 0) = 0, so the timer sleeps. An unknown timer id is ignored.
      var secondsToSkip = Math.Max(
        timer.skipStartTime + timer.duration - Utils.TotalSecondsSince1970(body.GetNow()),
        0);
      if (secondsToSkip <= double.Epsilon)
        timer.ToSleep();
    }
  }
}

public class FinishQuest : NetMessage {
  public string questId;
  public bool repeat;
}

public class DisableTutorMessage : NetMessage {
  public string tutorId;
}

public class AnimationTutorialChapterMessage : NetMessage {
  public int index;
  public bool status;
  public Cell<bool>[] newValue;
}

public class ClickNewCardMessage : NetMessage {
  public string cardId;
}

public class LevelUpCardMessage : NetMessage {
  public string cardId;
}

public class UnlockCardMessage : NetMessage {
  public string cardId;
}

public class BuyChestSlot : NetMessage {}

public class OpenChestMessage : NetMessage {
  public int slotNumber;

  public int skipCost;
  public bool isSkipped;
}

public class GameException : Exception {
  public GameException(string s) : base(s) {}
}

public class BattleException : Exception {
  public BattleException(string s) : base(s) {}
}

public class ActivateChestMessage : NetMessage {
  public int slotNumber;
}

public class DiactivateChestMessage : NetMessage {
  public int slotNumber;
}

public class SyncRefillQuest : SyncMessage {
  public override void Do(PrimalBody body) {
    body.questController.Refill();
  }
}

/// <summary>
/// Applies the pending gift at most once per uid.
/// </summary>
public class ApplyGiftSync : BaseSyncMessage {
  public override void Do(PrimalBody body) {
    if (body.gift == null)
      return;
    try {
      if (!body.receivedGifts.Contains(body.gift.uid))
        body.gift.Apply(body);
    } catch (Exception e) {
      body.logger.Log("gift error " + e.Message, false);
    } finally {
      body.receivedGifts.AddIfNotContains(body.gift.uid);
      body.gift = null;
    }
  }
}

public class ApplyDailyRewardSync : NetMessage {}

public class NetMessage {
  public static int messageIdCounter = 0;

  public int msgId;

  public string log;
  public string fullClientLog;

  public DateTime? overrideNow = null;

  /// <summary>
  /// Every object's type name is written into the JSON, so the receiving side can rebuild the exact
  /// message subclass.
  /// </summary>
  public static Newtonsoft.Json.JsonSerializerSettings jsonSettings
    = new Newtonsoft.Json.JsonSerializerSettings() {
      TypeNameHandling = Newtonsoft.Json.TypeNameHandling.All,
      TypeNameAssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple,
      Formatting = Newtonsoft.Json.Formatting.None
    };

  public virtual bool IncreaseCounter() {
    return true;
  }

  /// <summary>
  /// Clears both logs before reporting that the message is kept on reconnect.
  /// </summary>
  public virtual bool DeleteOnReconnect() {
    log = string.Empty;
    fullClientLog = string.Empty;
    return false;
  }

  public void Send() {
    // The body's current time is stamped even when the server is disabled and nothing is sent.
    overrideNow = GameController.instance.primalBody.GetNow();
    var server = ServerController.instance;
    if (!server.useServer)
      return;

    // Pings are never logged. Other messages are logged in full only when the JSON is under 200
    // characters and not a purchase; otherwise only the type name is logged.
    if (!(this is PingMessage)) {
      var serialized = Newtonsoft.Json.JsonConvert.SerializeObject(this, NetMessage.jsonSettings);
      GameController.instance.primalBody.logger.Log(
        "send message " + (serialized.Length < 200 && !(this is PurchaseMessage) ? serialized : this.GetType().FullName));
    }

    server.SendNetMessage(this);
  }

  public virtual void ExecuteAutoAtClient() {}
}

public class SyncRandomSlotPosition : NetMessage {
  public Position pos;
  public int numericId;
}

public class SyncMessage : NetMessage {
  public virtual void Do(PrimalBody body) {}

  /// <summary>
  /// Defaults to false; subclasses can override it.
  /// </summary>
  public virtual bool Single() {
    return false;
  }
}

public class SyncFreeChest : SyncMessage {
  public override void Do(PrimalBody body) {
    body.chestController.FreeChestOpen();
  }
}
