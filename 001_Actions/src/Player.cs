/*
 * Holds the player's combat state as reactive cells, plus modifier substances that other code
 * reads and combines. Field initializers supply defaults. WakeUp replaces mana, stamina and maxHp
 * with values from the battle design and the current level, so anything that bound to the earlier
 * cell objects before WakeUp keeps those objects. hpRelative is built lazily from health and
 * maxHp.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
///     A class that defines the player with his base parameters.
/// </summary>
[Serializable]
public class Player : Organism<InstanceController, InstanceController>
{
    public OrSubstance silenced = new OrSubstance();
    public OrSubstance frozenWeapon = new OrSubstance();
    public Cell<bool> dead = new Cell<bool>();
    public Cell<bool> notFirstDeadInBattle = new Cell<bool>();

    /// <summary>
    /// This is the base value used until WakeUp replaces it with a cell derived from the level.
    /// </summary>
    public ICell<float> maxHp = new FloatCell(GarbageConstants.basePlayerHp);
    public MultiplicativeSubstance maxHpMultiplier = new MultiplicativeSubstance(1.0f);
    public FloatCell health = new FloatCell(GarbageConstants.basePlayerHp);
    public DoubleCell mana = new DoubleCell();
    public float maxMana;
    public float staminaRegenDelay;
    public FloatCell stamina = new FloatCell();
    private ICell<float> hpRelative_;

    public AdditiveSubstance critChanceAbility = new AdditiveSubstance();
    public AdditiveSubstance critChanceMelee = new AdditiveSubstance();
    public MultiplicativeSubstance startingHealthMultiplier = new MultiplicativeSubstance();
    public AdditiveSubstance evadeChance = new AdditiveSubstance();
    public AdditiveSubstance additionalManaOnStart = new AdditiveSubstance();
    public AdditiveSubstance damageToPlayerMultiplier = new AdditiveSubstance();
    public MultiplicativeSubstance damageToMonstersMultiplier = new MultiplicativeSubstance(1.0f);

    public ICell<float> hpRelative
    {
        get
        {
            // The value is cached on first read, and the merge binds to whichever maxHp cell
            // exists at that moment. A read before WakeUp therefore ties it to the default maxHp.
            // For example, health 50 and maxHp 200 give 0.25.
            return hpRelative_ ?? (hpRelative_ = health.Merge(maxHp, (h, mh) => h / mh));
        }
    }
    public AdditiveSubstance monstersResist = new AdditiveSubstance(0f);
    public AdditiveSubstance mobAdditionalSkill = new AdditiveSubstance();
    public MinValueSubstance playerDeckOverrideSize = new MinValueSubstance(4);

    public override void WakeUp()
    {
        var bd = root.root.gameData.battleDesign;
        mana = new DoubleCell(bd.battleStartMana);
        maxMana = bd.maxMana;
        staminaRegenDelay = bd.staminaRegenDelay;
        stamina = new FloatCell(bd.maxStamina);
        // maxHp follows both the level and maxHpMultiplier, as multiplier × CalculateMaxHp(level).
        // For example, 1.5 and 400 give 600.
        maxHp = root.root.level.SelectMany(level => maxHpMultiplier,
            (level, hpMultiplier) => hpMultiplier * root.root.CalculateMaxHp(level));
        base.WakeUp();
    }

    public DictionaryAutoCreateIfNotExist<DropType, OrSubstance> nonConsume =
        new DictionaryAutoCreateIfNotExist<DropType, OrSubstance>();

    public OrSubstance noPurge = new OrSubstance();
    public OrSubstance noStun = new OrSubstance();
    public OrSubstance noSwap = new OrSubstance();
    public OrSubstance noCrit = new OrSubstance();

    public MultiplicativeSubstance mobCastSpeedMultiplier = new MultiplicativeSubstance();
    public AdditiveSubstance mobCastSpeedMultiplierByPercentHp = new AdditiveSubstance();

    public BioCollection<TournamentEffect> tournamentEffects = new BioCollection<TournamentEffect>();
}
