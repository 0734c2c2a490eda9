/*
 * Sub-quest that adds one per victorious level finish in the configured region, or in any region
 * when location is Any.
 */
using System;
using DG.Tweening;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using MsgPack.Serialization;
using UniRx;
using UnityEngine;

using Newtonsoft.Json;

[Serializable]
public class Win : SubQuest
{
    public RegionName location;

    public Win()
    {
 
    }

    public override void Spread()
    {
        base.Spread();
        root.instanceController.levelFinished.Where(val => val.victory && (val.level.source.regionName == location || location == RegionName.Any)).Listen(val =>
        {
            IncreaseProgress(1);
        }).AddTo(this);

    }
}
