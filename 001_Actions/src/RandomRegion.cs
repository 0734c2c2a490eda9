/*
 * Places level slot views under a colored map region in one of three fixed local positions and
 * keeps each view's transform following its slot's stored position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = System.Random;

public class RandomRegion : MonoBehaviour
{
    public CollorType collor;
    /// <summary>
    /// Local positions inside the region, each flagged true when a slot occupies it. Reset clears
    /// all flags.
    /// </summary>
    public Dictionary<Position, bool> positions = new Dictionary<Position, bool>
        {
            {new Position(-200, 0), false},
            {new Position(00, -20), false},
            {new Position(+200, 0), false},
        };

    private ConnectionCollector collector = new ConnectionCollector();

    private void OnDestroy()
    {
        collector.DisconnectAll();
    }

    public void SetRegion(LevelSlotView level)
    {
        level.transform.SetParent(transform, true);
        level.transform.localScale = Vector3.one;
        // A new slot takes a random free position, stores it, syncs it by numericId and clears
        // isNew so later calls keep it.
        if (level.SlotData.isNew.value)
        {
            var position = positions.Where(val => val.Value == false).RandomElement(GameController.random).Key;
            level.SlotData.position.value = new Position(position.x, position.y);
            level.SlotData.isNew.value = false;
            new SyncRandomSlotPosition{ numericId = level.SlotData.GetDesc().numericId, pos = position }.Send();
        }
        // Marks the slot's stored position as occupied.
        positions[level.SlotData.position.value] = true;
        // Each view gets its own binding. Handing the binding to the view lets the view's teardown
        // disconnect it.
        var binding = level.SlotData.position.Bind(
            val =>
                {
                    level.transform.localPosition = new Vector3(val.x, val.y); 
                }
            );
        level.collector.add = binding;
        // Event slots record the color and position they were placed with.
        if (level.SlotData is EventSlot)
        {
            (level.SlotData as EventSlot).oldPosition = new UniRx.Tuple<CollorType, Position>((level.SlotData as EventSlot).collor,
                                                                                        (level.SlotData as EventSlot).position.value);
        }
    }

    public void Reset()
    {
        // The keys are copied because changing the dictionary while enumerating its live key
        // collection throws.
        foreach (Position p in positions.Keys.ToList())
        {
            positions[p] = false;
        }
    }
}
