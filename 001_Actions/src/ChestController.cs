/*
 * Runs the player's chest slots: a timed free chest, the rule that only one chest may be in
 * progress at a time, buying locked slots, recovering lost chests from map markers, and
 * level-based skip costs and open times. WakeUp binds the slot whose status is Free. It sets up
 * freeOpenTime, resets that time whenever the slot empties, and on each nowWithoutBattleTime tick
 * sends SyncFreeChest once the time has passed and the slot is empty. FreeChestOpen then fills
 * that slot and increments freeChestCount, which picks both the next delay and the chest id.
 */
using System;
using System.Linq;
using UniRx;

public class ChestController : Organism<PrimalBody, PrimalBody>
{
    public static int TutorialChestSkipCost;
    public static string BronzeChestTutorial = "BronzeChestTutorial";
    public static string SilverChestTutorialId = "SilverChestTutorial";
    public static string WoodChestTutorial = "WoodChestFast";

    public ChestController()
    {
    }


    public override void WakeUp()
    {
        base.WakeUp();
        BindFreeChestSlot();
    }

    private void BindFreeChestSlot()
    {

        var freeSlot = root.chestSlotStatus.FirstOrDefault(val => val.status.value == ChestSlotStatus.Free);

        if (root.freeOpenTime == null)
        {
            root.freeOpenTime = new Cell<DateTime>(root.GetNow());
            // The delay index is freeChestCount clamped to 0..2, so from the third chest on
            // freeChestTime[2] is used. For example, a count of 5 uses index 2.
            root.freeOpenTime.value = root.GetNow().AddMinutes(root.gameData.battleDesign.freeChestTime[(root.freeChestCount).Clamp(0, 2)]);
        }

        collect = freeSlot.changed.Listen(() =>
        {
            // The timer restarts only when a change leaves the slot with no chest.
            if (freeSlot.chest == null)
                root.freeOpenTime.value = root.GetNow().AddMinutes(root.gameData.battleDesign.freeChestTime[(root.freeChestCount).Clamp(0, 2)]);
        });

        collect = root.nowWithoutBattleTime.Listen(val =>
        {
            // Reacts only on the ticks of nowWithoutBattleTime, and the chest itself is created in
            // FreeChestOpen.
            if (root.freeOpenTime.value < root.GetNow() && freeSlot.chest == null)
            {
                GameController.instance.Sync(new SyncFreeChest());
            }
        });
    }

    public void FreeChestOpen()
    {

        var freeSlot = root.chestSlotStatus.FirstOrDefault(val => val.status.value == ChestSlotStatus.Free);

        // Uses the same condition as the tick check, so the chest is only generated when the timer
        // has expired and the slot is empty.
        if (root.freeOpenTime.value < root.GetNow() && freeSlot.chest == null)
        {
            // Counts 0 and 1 give firstFreeChestId, and from count 2 on freeChestId is used.
            ChestStored chest = GenerateFreeChest(root.freeChestCount > 1 ? root.gameData.battleDesign.freeChestId : root.gameData.battleDesign.firstFreeChestId);
            freeSlot.chest = chest;

            root.freeChestCount++;

            AnalyticsUtils.Chests("free", string.Empty, string.Empty, chest.id, chest.chestLevel.ToString());
        }
    }

    public bool TryActivateChest(ChestStored chest)
    {
        if (!IsAvaiableToActivate())
        {
            return false;
        }

        chest.Activate(root);
        return true;
    }

    public bool  HasFreeSlot()
    {
        // Looks for slots with Empty status, not the Free status of the free-chest slot.
        return root.chestSlotStatus.Any(val => val.status.value == ChestSlotStatus.Empty);
    }

    public int PushLostChest(MarkerState marker)
    {
        // The message is sent before the add is tried, whether or not the add succeeds.
        new PushLostChestMessage { markerId = marker.GetDesc().numericId, chapterId = marker.GetDesc().instanceNumericId }.Send();
        int retVal = root.TryAddChest(GameMode.Campaign, marker.lostChest.value);

        // -1 from TryAddChest means the chest was not added, so the marker keeps its lost chest.
        if (retVal != -1)
            marker.lostChest.value = null;

        return retVal;
    }

    public bool IsAvaiableToActivate()
    {
        // True only when no slot holds a chest whose status is InProgress.
        return root.chestSlotStatus.Count(val => val.chest != null && val.chest.Status(root).value == ChestStatus.InProgress) == 0;
    }

    public Chest GetChestPrototype(string id)
    {
        return root.gameData.chests.FirstOrDefault(val => val.id == id);
    }

    public int GetSkipCost(Chest chest)
    {
        // Entries are checked in enumeration order, and the first whose upper bound `to` is at or
        // above the player level wins. With bounds 5→10 and 10→20 at level 7 the cost is 20; when
        // none matches the cost is 0.
        foreach (var ch in chest.skipCosts)
        {
            if (ch.Key.to >= root.level.value)
                return ch.Value;
        }
        return 0;
    }

    public float GetOpenTimeMinutes(Chest chest)
    {
        if (chest == null)
            return 0;

        // Same first-match lookup as GetSkipCost; a null chest or no match gives 0.
        foreach (var ch in chest.openTimeMinutes)
        {
            if (ch.Key.to >= root.level.value)
                return ch.Value;
        }
        return 0;

    }

    public bool TryBuyChestSlot(ResourcePack res)
    {
        // Takes the first slot still waiting to be bought; the slot changes only if the payment
        // succeeds.
        var cSlot = root.chestSlotStatus.FirstOrDefault(c => c.status.value == ChestSlotStatus.NeedBuy);

        if (res.Pay(root, 1))
        {
            cSlot.status.value = ChestSlotStatus.Empty;
            cSlot.changed.Send();

            AnalyticsUtils.Crystals(carrier.chestSlotStatus.IndexOf(cSlot).ToString(), CrystalActionType.buy, res.count, "chest_slot", "", "",ComeType.decome);
            SoundManager.PlaySoundUI("Purchase");

            new BuyChestSlot().Send();
            return true;
        }
        return false;
    }

    public ChestStored GenerateFreeChest(string id)
    {
        ChestStored chest = new ChestStored();

        chest.id = id;
        // The color is drawn from root.random, and the monster, node and chest levels are all set
        // to the current player level.
        chest.collor = Utils.GetRandomCollor(root.random);
        chest.monsterLevel = root.level.value;
        chest.nodeLevel = root.level.value;
        chest.chestLevel = root.level.value;

        return chest;
    }

    public void SpeedUpTutorialChest(ChestStored chestStored)
    {
        // Moves the activation date back to the earliest possible DateTime.
        chestStored.activateDate.value = DateTime.MinValue;
    }
}
