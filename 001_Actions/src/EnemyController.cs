/*
 * Manages the enemy side of a battle: up to three slots (0 is the front, 1 and 2 are the back)
 * plus a collection of active units. Run clears the previous pack and queues a spawn command for
 * each monster. Those commands end in the Spawn overloads, which build a Unit through
 * GenerateMonster and place it in a slot. Movement goes through Swap, Shuffle, Reposition and the
 * Move helpers, which respect holdPositions, swap immunity, each unit's TrySwap and an ability's
 * power against a unit's level. Slot bindings in Spread tell each unit whether it is front, back
 * or alone, and Tick and TimeToAttackIfAnyoneInterestedDoingSo drive charging and casting.
 */
using System.Collections.Generic;
using System.Linq;
using EnemyPassives;
using UniRx;

public class EnemyController : Organism<InstanceController, InstanceController>
{
    public const int slotCount = 3;
    /// <summary>
    /// Every spawned unit is added here; count, battleOngoing and random read this collection
    /// rather than the slots, so it and the slot occupants are kept separately.
    /// </summary>
    private BioCollection<Unit> activeEnemies = new BioCollection<Unit>();
    public BioCell<PackProvider> monsterPack = new BioCell<PackProvider>();
    private readonly Cell<Unit>[] slots = {new Cell<Unit>(), new Cell<Unit>(), new Cell<Unit>()};

    /// <summary>
    /// While this is true, every Swap called with canBeCountered refuses to move anyone, and
    /// Shuffle returns false.
    /// </summary>
    public OrSubstance holdPositions = new OrSubstance();
    public EnemyParalellTurnController enemyTurnController = new EnemyParalellTurnController();

    public Stream<Unit> monsterAppered = new Stream<Unit>();
    public Stream<Unit> additionalMonsterAppered = new Stream<Unit>();
    public Stream<Unit, bool> enemyMoved = new Stream<Unit, bool>();
    public Stream<Unit> enemyDead = new Stream<Unit>();
    public Stream<int, int, BaseAbility, bool> swapStream = new Stream<int, int, BaseAbility, bool>();
    public static int SwitchEnemyIsPassiveAbility = 1;
    /// <summary>
    /// Only emptied here, by Clear.
    /// </summary>
    public List<MonsterInformation> deadEnemies = new List<MonsterInformation>();

    public Unit front
    {
        get { return frontSlot.value; }
    }

    public Unit back
    {
        // Returns the occupant of the highest occupied slot: with slots 0 and 1 filled and 2 empty
        // it returns slot 1, and with only the front filled it returns the front unit.
        get { return Slot(2).value ?? Slot(1).value ?? Slot(0).value; }
    }

    public ICell<Unit> frontSlot
    {
        get { return Slot(0); }
    }

    public BioCollection<Unit> aliveEnemies
    {
        get { return activeEnemies; }
    }

    public int count
    {
        get { return activeEnemies.Count; }
    }

    public ICell<int> rCount
    {
        // The cell starts from the current count and then follows changes to the active
        // collection.
        get { return activeEnemies.ObserveCountChanged().Hold(count); }
    }

    public bool battleOngoing
    {
        get { return activeEnemies.Count > 0; }
    }

    public OrSubstance forbidCastStopConditions = new OrSubstance();
    /// <summary>
    /// Restarted by Run and stopped by Clear.
    /// </summary>
    private readonly ForwardAccumulator spawnCooldown = new ForwardAccumulator();

    public override void Spread()
    {
        base.Spread();

        for (var i = 0; i < slots.Length; i++)
        {
            // A copy of the loop index, so each binding reports its own slot number.
            var index = i;
            slots[i].Bind(unit =>
            {
                if (unit == null)
                    return;
                // A unit placed in slot 0 is told it is at the front and one placed in slot 1 or 2
                // is told it is at the back; an emptied slot sends nothing.
                if (index == 0) unit.castStopConditions.Send(EnemyCastStopConditions.Front);
                if (index > 0) unit.castStopConditions.Send(EnemyCastStopConditions.Back);
            }).AddTo(this);
        }

        // Fires when the occupied-slot count becomes one while the active collection also holds
        // one unit and forbidCastStopConditions is off, then marks that remaining unit as alone.
        enemyCountCell.SelectMany(count => forbidCastStopConditions,
                (count, forbid) => count == 1 && activeEnemies.Count == 1 && !forbid)
            .Where(b => b)
            .Listen(i =>
            {
                var unit = aliveEnemies.FirstOrDefault();
                if (unit != null)
                    unit.castStopConditions.Send(EnemyCastStopConditions.Alone);
            }).AddTo(this);
    }

    public ICell<Unit> Slot(int number)
    {
        return slots[number];
    }

    public void Clear(bool justClear = false)
    {
        // The active list is emptied before the slots, and each slot clear still sends the unit's
        // dead signal and puts it to sleep; passing justClear suppresses enemyDead.
        activeEnemies.Clear();
        for (var i = 0; i < slotCount; i++)
        {
            ClearSlot(i, false, justClear);
        }

        spawnCooldown.Stop();
        enemyTurnController.Clear();
        deadEnemies.Clear();
    }

    public void Run(PackProvider monsterPack_, bool swapped)
    {
        Clear();

        monsterPack.value = monsterPack_;
        var pack = monsterPack.value.Get();
        for (var i = 0; i < pack.Count(); i++)
        {
            // With swapped set, the pack order maps to slots as 0→0, 1→2, 2→1 (i*2 % 3), which
            // exchanges the two back positions.
            SpawnMonsterToSlot(pack[i], swapped ? (i * 2 % 3) : i);
        }
        // The spawn commands already hold their MonsterInformation, so emptying the list returned
        // by the pack does not affect them.
        pack.Clear();

        // Pushed after the spawn commands, so the turn controller binds behind them.
        root.PushCommand(new CustomInstantAction(() => { enemyTurnController.Bind(); }));
        spawnCooldown.Restart();
    }

    private void Place(Unit e, int slot, bool byDeath = false)
    {
        // True when e is not already this slot's occupant; only then is enemyMoved sent. Placing
        // null just empties the slot without an event.
        var stay = !ReferenceEquals(slots[slot].value, e);
        slots[slot].value = e;
        if (e != null)
        {
            e.position.value = slot;
            if (stay)
            {
                enemyMoved.Send(new Tuple<Unit, bool>(e, byDeath));
            }
        }
    }

    public void ClearSlot(int index, bool silent = false, bool justClear = false)
    {
        // Out-of-range or empty slots are ignored.
        if (index < 0 || index >= slotCount || slots[index].value == null)
            return;

        slots[index].value.dead.Send(silent);
        if (!justClear)
            enemyDead.Send(slots[index].value);
        slots[index].value.ToSleep();
        slots[index].value = null;
        root.root.logger.Log("Cleared slot " + index + " silent: " + silent);
    }

    public Unit Spawn(Unit e, int pos, bool additional = false)
    {
        if (e == null)
        {
            root.root.logger.Log("Tried to spawn null enemy");
        }

        if (pos < 0 || pos >= slotCount)
        {
            root.root.logger.Log("Slot index for enemy is out of range");
            return null;
        }

        var slot = slots[pos];
        // For a Default-type unit an occupied slot is logged and then replaced; its occupant is
        // cleared silently when the new unit is summoned. Any other type returns null and leaves
        // the occupant.
        if (slot.value != null && e.mi.type == EnemyType.Default)
        {
            root.root.logger.Log("Slot is occupied by living unit");
        }

        if (slot.value != null)
        {
            if (e.mi.type == EnemyType.Default)
            {
                ClearSlot(pos, e.mi.summoned);
            }
            else
            {
                return null;
            }
        }

        e.position.value = pos;
        activeEnemies.Add(e);
        root.root.logger.Log("Spawned " + e.mi.id + " to " + pos);
        // Because the slot was emptied or replaced just above, Place always sends enemyMoved for a
        // new spawn.
        Place(e, pos);
        var killView = root.view.ShowMonster(e);
        // The monster's view is disposed when the unit falls asleep, which happens for example in
        // ClearSlot.
        e.fellAsleep.Listen(() => { killView.Dispose(); });
        monsterAppered.Send(e);
        return e;
    }

    public Unit Spawn(MonsterInformation mi, int pos, bool additional = false)
    {
        // Records the id of every active and passive ability once in the shared
        // usedMonsterAbilities list.
        mi.activeAbilities.Cast<IEnemyPower>().Concat(mi.passiveAbilities.Cast<IEnemyPower>()).ForEach(ability =>
        {
            if (!root.root.usedMonsterAbilities.Contains(ability.id))
                root.root.usedMonsterAbilities.Add(ability.id);
        });
        var e = GenerateMonster(mi, additional);
        Spawn(e, pos, additional);
        if (additional)
        {
            additionalMonsterAppered.Send(e);
        }
        return e;
    }

    private void SpawnMonsterToSlot(MonsterInformation info, int slot = -1)
    {
        root.PushCommand(new Actions.SpawnMonster(info, slot));
    }

    public bool HasFreeSlot()
    {
        // A slot counts as free when it is empty or holds an Item-type unit.
        return slots.Any(val => val.value == null || val.value.mi.type == EnemyType.Item);
    }

    /// <summary>
    /// Prefers the lowest empty slot, then the lowest Item-occupied slot, and returns -1 when every
    /// slot holds a non-item unit.
    /// </summary>
    public int FreeSlot()
    {
        for (int i = 0; i < slotCount; i++)
        {
            if (slots[i].value == null)
                return i;
        }
        for (int i = 0; i < slotCount; i++)
        {
            if (slots[i].value.mi.type == EnemyType.Item)
                return i;
        }
        root.root.logger.Log("Nowhere to spawn");
        return -1;
    }

    public Unit random
    {
        get { return Utils.RandomElement(activeEnemies, root.random); }
    }

    public Unit randomSideEnemy
    {
        get { return Utils.RandomElement(sideEnemies, root.random); }
    }

    public IEnumerable<Unit> sideEnemies
    {
        // Enemies whose position is not the front slot.
        get { return activeEnemies.Where(e => e.position.value != 0); }
    }

    public Unit RandomButNotThis(Unit e)
    {
        // Returns null when at most one enemy is alive, since no other unit can be picked.
        if (aliveEnemies.Count <= 1)
        {
            return null;
        }
        var list = aliveEnemies.Where(val => val != e).ToList();
        return list[root.RandomRange(0, list.Count)];
    }

    public Unit RandomButNotTheese(List<Unit> e)
    {
        if (aliveEnemies.Count <= 1)
        {
            return null;
        }
        var list = aliveEnemies.Where(val => !e.Contains(val)).ToList();
        // Also null when every alive enemy is in the excluded list.
        if (list.Count == 0)
            return null;
        return list[root.RandomRange(0, list.Count)];
    }
    
    public IEnumerable<Unit> EveryOneButNotThis(Unit e)
    {
        return aliveEnemies.Where(val => val != e);
    }

    public void MoveFrontTo(int position, bool canBeCountered = true)
    {
        // Refuses to move the front into an empty slot; Swap itself would allow that.
        if (slots[position].value == null)
        {
            root.root.logger.Log("cant move to free slotIndex");
            return;
        }
        Swap(0, position, canBeCountered, false);
    }
    
    public void MoveToBack(Unit e)
    {
        if (e.position.value == 0)
        {
            // A front unit goes to a random back slot when all three are alive, otherwise to slot
            // 1 if occupied, else slot 2. Units not at the front are not moved.
            if (count == 3)
            {
                Swap(0, root.randomBool ? 1 : 2, true);
            }
            else if (Slot(1).value != null)
            {
                Swap(0, 1, true);
            }
            else if (Slot(2).value != null)
            {
                Swap(0, 2, true);
            }
        }
    }
    
    public void MoveToFront(int pos, bool canBeCountered = true)
    {
        Swap(0, pos, canBeCountered);
    }

    public int enemyCount
    {
        // Counts occupied slots, while count counts the active collection.
        get { return slots.Count(val => val.value != null); }
    }

    public ICell<int> enemyCountCell
    {
        get { return slots.ToCellOfCollection().Select(val => val.Count(e => e != null)); }
    }

    public void Swap(int from, int to, bool canBeCountered = true, bool byDeath = false, BaseAbility source = null)
    {
        // Forced swaps (canBeCountered false) ignore holdPositions.
        if (canBeCountered && holdPositions.value)
            return;

        if (@from == to)
            return;

        var first = slots[from].value;
        var second = slots[to].value;

        // Resistance is only checked when both slots are occupied, so moving a unit into an empty
        // slot always succeeds once holdPositions allows it.
        if (first != null && second != null)
        {
            // The moving unit resists if it is swap-immune, if a counterable swap is refused by
            // its TrySwap, or if the source ability's power is below the unit's level; the level
            // check applies only to the first unit.
            if (first.mi.Immunity.Contains(MonsterImmunity.Swap) || 
                (canBeCountered && !first.TrySwap(to, 99999)) ||
                (source != null && first.mi.level > source.power.value))
            {
                root.effectResisted.Send(new Tuple<Unit, CollorType>(first, CollorType.Green));
                return;
            }
            if (second.mi.Immunity.Contains(MonsterImmunity.Swap) || 
                (canBeCountered && !second.TrySwap(from, 99999)))
            {
                root.effectResisted.Send(new Tuple<Unit, CollorType>(second, CollorType.Green));
                return;
            }
        }

        // Either side may be null, in which case that slot ends up empty.
        Place(first, to, byDeath);
        Place(second, from, byDeath);
        swapStream.Send(from, to, source, byDeath);
        if (source != null)
        {
            carrier.specialActions.Send("Swap");
        }
    }

    /// <summary>
    /// Empty or swap-immune slots get the immune effect; any other unit is shaken.
    /// </summary>
    public void CantSwap(int slot, bool reason = true)
    {
        var e = Slot(slot).value;
        if (e == null || e.mi.Immunity.Contains(MonsterImmunity.Swap))
        {
            root.view.ShowImmuneEffect(1, slot, 0);
        }
        else
            root.view.ShakeEnemy(e);
    }

    public bool Shuffle(bool random = true, BaseAbility source = null)
    {
        // A player noSwap flag or fewer than two enemies returns true without moving anyone.
        if (root.player.noSwap.value || count < 2)
        {
            return true;
        }
        if (!battleOngoing || holdPositions.value || count == 0)
            return false;

        if (count == 1)
        {
            CantSwap(0, false);
            return false;
        }

        if (Slot(0).value == null)
            return false;

        if (source != null && Slot(0).value.mi.level > source.power.value)
        {
            root.effectResisted.Send(new Tuple<Unit, CollorType>(Slot(0).value, CollorType.Green));
            return false;
        }

        // With two enemies, the front and the occupied back slot both have to accept; otherwise
        // each unit's feedback is shown and nothing moves.
        if (enemyCount == 2)
        {
            var pos = Slot(1).value == null ? 2 : 1;
            if (!Slot(0).value.TrySwap(pos, 99999))
            {
                CantSwap(0, true);
                CantSwap(pos, false);
                return false;
            }
            if (!Slot(pos).value.TrySwap(0, 99999))
            {
                CantSwap(0, false);
                CantSwap(pos, true);
                return false;
            }
            Swap(0, pos, true, false, source);
            return true;
        }

        // Asks each unit whether it can move one slot forward with wrap-around, (pos + 2) % 3:
        // slot 0 asks for 2, 1 for 0, 2 for 1. Empty slots count as agreeing.
        var results = slots.Select(val => val.value == null || val.value.TrySwap((val.value.position.value + 2) % 3, 99999)).ToList();
        int c = results.Count(val => !val);
        // Fails if the front refuses, or if more than count - 2 units refuse, which with three
        // units means two or more.
        if (!results[0] || c > count - 2)
        {
            Utils.ForeachWithIndices(results, (val, i) => CantSwap(i, !val));
            return false;
        }
        else if (c == 1)
        {
            if (!Slot(1).value.TrySwap(0, 99999))
            {
                Swap(0, 2, true, false, source);
                CantSwap(1, true);
            }
            if (!Slot(2).value.TrySwap(0, 99999))
            {
                Swap(0, 1, true, false, source);
                CantSwap(2, true);
            }
            return true;
        }

        // The rotation goes +1 only when random is set and the coin flip succeeds; otherwise it
        // goes -1.
        int dir = random && root.randomBool ? 1 : -1;
        for (var i = 0; i < slotCount; i++)
        {
            // Reads activeEnemies by index 0 to 2 and moves each unit to (pos + dir + 3) % 3. For
            // dir -1, positions 0, 1, 2 become 2, 0, 1, so every slot is reassigned and none is
            // left stale.
            Unit e = activeEnemies[i];
            int pos = e.position.value;
            var npos = (pos + dir + slotCount) % slotCount;
            Place(e, npos);
        }
        // The whole rotation is reported as one swap between slots 0 and 1.
        swapStream.Send(0, 1, source, false);
        if (source != null)
        {
            root.specialActions.Send("Swap");
        }
        return true;
    }

    public void Reposition()
    {
        if (!battleOngoing)
            return;

        // Fills an empty front: slot 1 moves up if it accepts or slot 2 is empty; otherwise slot 2
        // moves up. These swaps are marked byDeath.
        if (Slot(0).value == null)
        {
            root.ClearLastInput();
            if (Slot(1).value != null)
            {
                if (Slot(1).value.TrySwap(0, 99999) || Slot(2).value == null)
                    Swap(0, 1, true, true);
                else
                    Swap(0, 2, true, true);
            }
            else
                Swap(0, 2, true, true);
        }
    }

    public void Tick(float dt)
    {
        foreach (Unit e in activeEnemies)
        {
            e.PushCharge(dt);
        }
    }

    public void TimeToAttackIfAnyoneInterestedDoingSo()
    {
        // Take(1) lets at most one charged enemy act per call, the first one in active-collection
        // order.
        var interested = activeEnemies.Where(e => e.charging && e.charged).Take(1);
        foreach (Unit e in interested)
        {
            root.root.logger.Log("Enemy " + e.mi.id + ", activates " + 
                                 e.castingAbility.value.id + ", " + 
                                 e.charge.value + " --" + root.tickCount);
            e.ActivateAbility();
        }
    }

    public void LiftEnemyFromSlot(Unit e)
    {
        // Only empties matching slots; the unit is not put to sleep, reported dead or removed from
        // the active collection.
        foreach (Cell<Unit> t in slots)
        {
            if (t.value == e)
            {
                t.value = null;
            }
        }
    }

   public Unit GenerateMonster(string id)
    {
        return GenerateMonster(GameData.GetMonster(id));
    }

   public Unit GenerateMonster(MonsterInformation monster, bool additional = false, float? level = null)
    {
        if (monster == null)
        {
            root.root.logger.Log("GenerateMonster: null argument");
        }

        // The level override and all later changes are applied to the copy returned by Copy, not
        // to the passed-in MonsterInformation.
        MonsterInformation mi = monster.Copy();
        if (level != null)
            mi.level = level.Value;

        // A positive forceHp is used directly; otherwise the base is hpCoeff × hpMult × baseMobHp
        // × hpLevelCoef. Either value is scaled by enemyHpMultiplier, for example 1 × 2 × 50 × 1.5
        // × 1 = 150.
        Unit e = new Unit()
        {
            mi = mi,
            maxHp = {baseValue = (mi.forceHp <= 0 ? mi.hpCoeff * mi.hpMult * GameData.instance.battleDesign.baseMobHp * mi.hpLevelCoef : mi.forceHp) * root.root.enemyHpMultiplier.value},
            type = mi.type
        };

        foreach (EnemyEffect effect in mi.effects)
        {
            e.effects.Add(effect.Clone());
        }

        // Passive abilities are cloned onto the unit only for additional spawns.
        if (additional)
        {
            foreach (EnemyEffect ability in mi.passiveAbilities)
            {
                e.passives.Add(ability.Clone());
            }
        }

        // Starting health is a fraction of max health: with 150 max and an initialHealthPercent of
        // 0.5, the unit starts at 75.
        e.hp.value = e.maxHp.value * e.mi.initialHealthPercent;

        root.root.logger.Log("GenerateMonster: initial hp: " + e.hp.value + " percent: " + e.mi.initialHealthPercent +
                              "mi.forceHp " + mi.forceHp + " monster.hpCoeff " + mi.hpCoeff + " monster.hpMult " + mi.hpMult +
                              " baseMobHp: " + GameData.instance.battleDesign.baseMobHp + 
                              " monster.hpLevelCoef  " + mi.hpLevelCoef + " forceHp: " + mi.forceHp +
                              " enemyHpMultiplier " + root.root.enemyHpMultiplier.value);
        e.scaleModifier.baseValue = mi.modelScale;
        return e;
    }
}
