/*
 * Sub-quest that counts received chests, filtered by chest color and game mode, where Any accepts
 * everything. It increments progressCount directly instead of calling IncreaseProgress.
 */
using UniRx;

using System;
using Newtonsoft.Json;
using MsgPack.Serialization;

[Serializable]
internal class CollectChest : SubQuest
{

    public CollorType color;

    public CollectChest() 
    {
 
    }

    public override void Spread()
    {
        base.Spread();

        root.recievedChestStream.Listen(reward =>
        {
            if (color == CollorType.Any || reward.Item2.collor == color)
            {
                if (mode == GameMode.Any || reward.Item1 == mode)
                {
                    progressCount.value++;
                }
            }
        }).AddTo(this);

    }
}
