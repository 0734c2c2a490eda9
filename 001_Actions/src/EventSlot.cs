/*
 * Base class for time-limited slots that alternate between an active window ending at activeDate
 * and a reload window ending at reloadDate. When isReloading turns false, ActivateEventSlot checks
 * that both dates have passed. It then sends an activation message, regenerates the level with
 * fresh randoms, loads the island effect, and schedules the next active and reload periods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MsgPack.Serialization;
using Newtonsoft.Json;
using UniRx;
using UnityEngine;

/// <summary>
/// Объект слота События
/// </summary>
[Serializable]
[MessagePackRuntimeType]
public class EventSlot : LevelSlot, ISpecialVictory
{
    /// <summary>
    /// End of the current active window. WakeUp converts it to UTC.
    /// </summary>
    public Cell<DateTime> activeDate;
    [JsonIgnore]
    public UniRx.Tuple<CollorType, Position> oldPosition;

    public EventSlot()
    {
    }
    
    [JsonIgnore]
    public override int level
    {
        get { return GetDesc().perfectLevel; }
    }


    /// <summary>
    /// Возвращает список всех наград
    /// </summary>
    /// <returns>Список наград</returns>
    public virtual List<RewardByLevel> GetRewardList()
    {
        return null;
    }
    
    public override void WakeUp()
    {
        if(activeDate == null)
        {
            activeDate = new Cell<DateTime>(DateTime.MinValue);
        }
        // Converted to UTC, as LevelSlot.WakeUp does for reloadDate, so both dates are compared on
        // the same basis.
        activeDate.value = activeDate.value.ToUniversalTime();
        base.WakeUp();
        collect = isReloading.Where(val => val == false).Listen(() =>
        {
            ActivateEventSlot();
        });
    }

    public void ActivateEventSlot()
    {
        if (reloadDate.value <= root.GetNow() && activeDate.value <= root.GetNow())
        {
            new ActivateEventSlot
            {
                id = GetDesc().numericId,
            }.Send();
            // Passing true records new randoms instead of replaying the saved ones, so each
            // activation gets a new level.
            _levelSteps = GenerateLevelInternal(true);
            carrier.LoadEffect(this);
            activeDate.value = root.GetNow() + TimeSpan.FromMinutes(GetActiveTime());
            // The reload window starts when the active window ends. With active 30 and reload 60
            // minutes from time T, activeDate is T+30 and reloadDate is T+90.
            reloadDate.value = activeDate.value + TimeSpan.FromMinutes(GetReloadTimeMinutes());
        }
    }

    public virtual int GetActiveTime()
    {
        return root.gameData.battleDesign.DungeonTimers[1];
    }

    protected override bool CheckReload()
    {
        // isReloading can be true only after the active window is over.
        return activeDate.value <= root.GetNow();
    }
}
