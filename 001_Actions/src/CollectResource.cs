/*
 * Sub-quest that counts gains of upgrade resources. Each resource key must contain the type name
 * and, unless color is Any, the color name.
 */
using System;
using System.Linq;
using DG.Tweening;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using MsgPack.Serialization;
using UniRx;
using UnityEngine;

using Newtonsoft.Json;

[Serializable]
internal class CollectResource : SubQuest
{
    public UpResourceType type;
    public CollorType color;

    public CollectResource()
    {
   
    }

    public override void Spread()
    {
        base.Spread();
        var resources = root.upgradeResources.Where(pair =>
            pair.Key.Contains(type.ToString()) && (color == CollorType.Any || pair.Key.Contains(color.ToString())));
        foreach (var cell in resources)
        {
            // Only increases count, and only by the difference: a change from 5 to 8 adds 3, and
            // decreases add nothing. Resources added after Spread are not watched.
            cell.Value.BindHistoric((i, i1) =>
            {
                if (i1 > i)
                {
                    IncreaseProgress(i1 - i);
                }
            }).AddTo(this);
        }
    }
}
