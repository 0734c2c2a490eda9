/*
 * Sub-quest that counts ability use in one of three modes, chosen at Spread: a named effect
 * applied to enemies, a named special action, or else activated abilities. The last mode filters
 * on color, ability, mark and mana cost. Only the first mode whose field is set is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using MsgPack.Serialization;
using UniRx;
using UnityEngine;

using Newtonsoft.Json;

[Serializable]
public class UseAbility : SubQuest
{
    public List<int> manacost;

    public CollorType color = CollorType.Any;

    public string effect = string.Empty;

    public string ability = string.Empty;
    public string action = string.Empty;

    public string mark = string.Empty;

    public UseAbility()
    {
        
    }

    public override void Spread()
    {
        base.Spread();

        if (string.IsNullOrEmpty(effect) == false)
        {
            root.instanceController.appliedEnemyEffect.Listen(eff =>
            {
                // Compares the short type name, without the namespace.
                var effName = eff.GetType().Name;
                if (effName == effect)
                {
                    IncreaseProgress(1);
                }
            }).AddTo(this);
        }
        else if(string.IsNullOrEmpty(action) == false)
        {
            root.instanceController.specialActions.Listen(act =>
            {
                if (act == action)
                {
                    IncreaseProgress(1);
                }
            }).AddTo(this);
        }
        else
        {
            // The ability is looked up once here, and -1 means no ability filter.
            var id = string.IsNullOrEmpty(ability) ? -1 : GameData.GetAbillity(ability).numericId;
            root.instanceController.actionDone.Listen(val =>
            {
                if (val is Actions.ActivateAbility act)
                {
                    // Activations whose ability the controller cannot find are ignored.
                    var abil = root.instanceController.abilityController.GetIfExists(act.abilHash);
                    if (abil == null)
                    {
                        return;
                    }

                    if (color != abil.color && color != CollorType.Any)
                    {
                        return;
                    }

                    if (id != -1 && act.abilHash != id)
                    {
                        return;
                    }

                    if (string.IsNullOrEmpty(mark) == false)
                    {
                        if (abil.marks.Contains(mark) == false)
                        {
                            return;
                        }
                    }

                    if (manacost != null && manacost.Count > 0)
                    {
                        // baseCost is truncated to int before the check. A list of 2 and 3 accepts
                        // abilities with base cost 2 or 3, and a null or empty list accepts all.
                        if (manacost.Contains((int)abil.baseCost) == false)
                        {
                            return;
                        }
                    }
                    IncreaseProgress(1);
                }
            }).AddTo(this);
        }
    }
}
