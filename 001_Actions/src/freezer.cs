/*
 * An empty passive card type that relies entirely on Passive.
 */
using System;
using MsgPack.Serialization;

[Serializable]
public class Freezer : Passive
    {
    }
