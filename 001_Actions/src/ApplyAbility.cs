/*
 * Serializable sub-quest that holds a list of target strings, tagged with ability attribute slot
 * 1.
 */
using DG.Tweening;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using MsgPack.Serialization;
using UniRx;
using UnityEngine;

using Newtonsoft.Json;

[System.Serializable]
internal class ApplyAbility : SubQuest {

    [AbilityAttrib(1)]
    public System.Collections.Generic.List<string> target;

    public ApplyAbility () {
 
	}
}
