/*
 * Serializable card reward: a card id and how many duplicates of it to grant.
 */
using System;
using MsgPack.Serialization;
using Newtonsoft.Json;

[Serializable]
public struct CardReward {
    [MessagePackMember(0)] public string id;
    [MessagePackMember(1)] public int duplicates;

    public CardReward(string cardId, int amount = 1) {
        id = cardId;
        duplicates = amount;
    }
}
