/*
 * Display entry for one reward: a name, sprite name and sprite type, plus the expected count and
 * the lower and upper bounds shown around it.
 */
using MsgPack.Serialization;
using Newtonsoft.Json;
using UnityEngine;

public class RewardInfo
{
    public string Name;
    public int minCount;
    public int maxCount;
    public int count;
    public RewardInfoSpriteType SpriteType;
    public string sprite;
    

    public RewardInfo(string name, int _count, int _minCount, int _maxCount, string spriteName, RewardInfoSpriteType spriteType)
    {
        Name = name;
        count = _count;
        minCount = _minCount;
        maxCount = _maxCount;
        sprite = spriteName;
        SpriteType = spriteType;
    }
}
