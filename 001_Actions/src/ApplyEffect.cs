/*
 * Sub-quest that counts instance actions whose runtime type matches a configured name. It adds one
 * progress for each match while it is spread.
 */
using DG.Tweening;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using MsgPack.Serialization;
using UniRx;
using UnityEngine;

using Newtonsoft.Json;

[System.Serializable]
internal class ApplyEffect : SubQuest {

    [AbilityAttrib(1)]
    public System.Collections.Generic.List<string> target;
    [AbilityAttrib(2)]
    public string effect;

    public ApplyEffect () {
		
	}

    public override void Spread()
    {
        base.Spread();
        root.instanceController.actionDone.Listen(val =>
        {
            // The comparison uses GetType().ToString(), which includes the namespace, so effect
            // must be written as that full type name.
            if (val.GetType().ToString() == effect)
            {
                IncreaseProgress(1);
            }
        }).AddTo(this);

    }
}
