/*
 * Defines effects that attach to an ability card and change its cost, usability or look while they
 * live. Each subclass acts in Spread, typically by calling Affect on one of the carrier card's
 * values with itself as the source and by starting a card view effect through root.view. The three
 * virtual flags tell other code whether the effect makes the card ineffective, broken or hides its
 * identity; all of them default to false. Timed effects get a timer in
 * AbilityEffectTemporary.WakeUp that puts them to sleep once it fills.
 */
using System.Globalization;
using UniRx;

[System.Serializable]
public class AbilityEffect : Organism<BaseAbility, InstanceController> {
    public virtual bool makesIneffective
    {
        get
        {
            return false;
        }
    }
    public virtual bool makesBroken
    {
        get
        {
            return false;
        }
    }
    public virtual bool hidesIdentity
    {
        get
        {
            return false;
        }
    }
}

[System.Serializable]
public class AbilityEffectTemporary : AbilityEffect
{
    [System.NonSerialized]
    public ForwardAccumulator timer;
    public float duration = 10;
    public AbilityEffectTemporary(float _duration)
    {
        duration = _duration;
    }
    public override void WakeUp()
    {
        base.WakeUp();
        // The timer is assigned to collect so that it belongs to the effect, and its filled signal
        // calls ToSleep. With duration 10 the effect sleeps after 10 accumulated squadDt units.
        if (duration > 0)
        {
            timer = new ForwardAccumulator(root.squadDt, duration);
            timer.Restart();
            timer.filled.Listen(ToSleep);
            collect = timer;
        }
    }
}

[System.Serializable]
public class ManaPlusEffect : AbilityEffect
{
    public int manaPlus;
    public ManaPlusEffect()
    {
    }

    public override void Spread()
    {
        base.Spread();
        // Adds manaPlus to the carrier's extra cost while the effect is active.
        carrier.extraCost.Affect(this, manaPlus);
    }
}

[System.Serializable]
public class ChainsawEffect : AbilityEffect
{
    public float manaOverride;
    
    public ChainsawEffect(float cost)
    {
        manaOverride = cost;
    }

    public override void Spread()
    {
        base.Spread();
        carrier.manaCostOverride.Affect(this, manaOverride);
        // The view is cast to EffectViewProxy and then to CardEffectView so the card shows the
        // override cost; InvariantCulture keeps the decimal separator fixed across locales.
        var proxy = root.view.ApplyEffectToCard("CardTear", carrier.id, this);
        ((proxy as EffectViewProxy).owner as CardEffectView).manaCost.text = manaOverride.ToString(CultureInfo.InvariantCulture);
    }

    public override void ToSleep()
    {
        // The isAlive check makes the CardWasted view play only once, even if ToSleep is called
        // again.
        if (!isAlive)
        {
            return;
        }
        base.ToSleep();
        root.view.ApplyEffectToCard("CardWasted", carrier.id, 0.3f);
    }

    public override bool makesIneffective
    {
        get
        {
            return true;
        }
    }
    public override bool hidesIdentity
    {
        get
        {
            return true;
        }
    }

    public override bool makesBroken
    {
        get
        {
            return true;
        }
    }
}

[System.Serializable]
public class CardShootEffect : AbilityEffect
{
    public float manaOverride;

    public CardShootEffect(float cost)
    {
        manaOverride = cost;
    }

    public override void Spread()
    {
        base.Spread();
        carrier.manaCostOverride.Affect(this, manaOverride);
        root.view.ApplyEffectToCard("card_shoot", carrier.id, this);
    }
}

[System.Serializable]
public class FreezeEffect : AbilityEffectTemporary
{
    public IEffectViewProxy view;
    public FreezeEffect(float _duration) : base(_duration)
    {
    }

    public override void Spread()
    {
        base.Spread();

        view = root.view.ApplyEffectToCard("CardFreeze", carrier.id, this, 0.4f);
    }
    public override void ToSleep()
    {
        base.ToSleep();
        // The view saved in Spread is told to play its end trigger when the freeze expires.
        view.SetTrigger("end");
    }

    public override bool makesIneffective
    {
        get
        {
            return true;
        }
    }
}

[System.Serializable]
public class CurseEffect : AbilityEffect
{
    public int manaCost;
    public CurseEffect(int cost)
    {
        manaCost = cost;
    }

    public override void Spread()
    {
        base.Spread();
        var eff = root.view.ApplyEffectToCard("CardCurse", carrier.id, this);
        carrier.manaCostOverride.Affect(this, manaCost);
        // The curse ends when the next level stage is prepared, and the card's displayed cost
        // follows every change of carrier.manaCost.
        collect = root.levelStagePrepared.Listen(ToSleep);
        collect = carrier.manaCost.Bind
            (
                val =>
                {
                    ((eff as EffectViewProxy).owner as CardEffectView).manaCost.text = val.ToString(CultureInfo.InvariantCulture);
                }
            );
    }

    public override bool makesIneffective
    {
        get
        {
            return true;
        }
    }
    public override bool hidesIdentity
    {
        get
        {
            return true;
        }
    }
}
