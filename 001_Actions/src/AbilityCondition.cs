/*
 * Enemy-ability triggers that set a reached cell when met, then either rearm through Reset or go
 * to sleep. Every condition sleeps when its carrier's carrier falls asleep. AbilityConditionAll
 * fires once all its children are reached, and WaitCastCondition fires after a set number of
 * matching casts.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using UnityEngine;

[Serializable]
public class AbilityCondition : Organism<EnemyAbility, InstanceController> {
    public string id { get; set; }
    public bool cycled = true;
    public Cell<bool> reached = new Cell<bool>(false);
    public override void Spread() {
        base.Spread();
        DisconnectTails();
        // Ties this condition's lifetime to the carrier's carrier: when that object's fellAsleep
        // stream fires, ToSleep runs here too.
        collect = carrier.carrier.fellAsleep.Listen(ToSleep);
    }
    /// <summary>
    /// When cycled is set, reached goes true and then straight back to false, so listeners see a
    /// one-step pulse. Otherwise reached stays true and the condition sleeps.
    /// </summary>
    protected void OnReached() {
        reached.value = true;
        if (cycled)
            Reset();
        else
            ToSleep();
    }
    public virtual void Reset() {
        reached.value = false;
    }
}

[Serializable]
public class AbilityConditionAll : AbilityCondition {
    [AbilityAttrib(0)]
    public BioCollection<AbilityCondition> conditions;

    public override void Spread() {
        base.Spread();
        conditions.ForEach(c => { 
            collect = c.reached.ListenUpdates(_ => CheckReached()); 
        });
        // Checked once after subscribing, so children already reached at spread time count. With
        // an empty conditions list, Any is false and this fires at once.
        CheckReached();
    }

    protected void CheckReached() {
        if (conditions.Any(conditon => !conditon.reached.value)) return;
        OnReached();
    }

    public override void Reset() {
        base.Reset();
        // Resetting each child fires its reached update, which calls CheckReached. That call
        // returns early, because at least one child is now unreached.
        conditions.ForEach(c => c.Reset());
    }
}

[Serializable]
public class WaitCastCondition : AbilityCondition {
    public int castCount;
    public string castId;
    [NonSerialized]
    int counter;

    public override void Spread() {
        base.Spread();
        // counter is not serialized, so it is rebuilt from castCount on every spread.
        counter = castCount;
        // Counts only MobAbility actions whose caster is the carrier's carrier; an empty castId
        // matches any ability. With castCount 3, the third match brings counter to 0 and fires. A
        // castCount of 0 or less fires on the first match.
        collect = StreamQuery.Where(root.actionDone, a => a is Actions.MobAbility && ((Actions.MobAbility)a).who == carrier.carrier && (string.IsNullOrEmpty(castId) || ((Actions.MobAbility)a).ability.id == castId)).Listen(_ => {
            if ((--counter) <= 0)
                OnReached();
        });
    }

    public override void Reset() {
        base.Reset();
        counter = castCount;
    }
}
