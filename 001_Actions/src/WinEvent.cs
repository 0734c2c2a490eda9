/*
 * Sub-quest that adds one for every finished level. No filter is applied, so each levelFinished
 * event counts whether it was a victory or not.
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
public class WinEvent : SubQuest
{
    public WinEvent()
    {

    }

    public override void Spread()
    {
        base.Spread();
        root.instanceController.levelFinished.Listen(val =>
        {
            IncreaseProgress(1);
        }).AddTo(this);

    }
}
