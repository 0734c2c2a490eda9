/*
 * Sub-quest that mirrors the player level. count is fed the fixed total, and progress is set to
 * the level rather than incremented, so level 7 gives 7.
 */
using DG.Tweening;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using MsgPack.Serialization;
using UniRx;
using UnityEngine;

using Newtonsoft.Json;

[System.Serializable]
public class LevelUp : SubQuest
{

    public LevelUp() {
    
	}

    public override void Spread()
    {
        base.Spread();

        count.SetInputCell(new Cell<int>(total));
        root.level.Bind(val => {
            SetProgress(val);
        }).AddTo(this);

    }
}
