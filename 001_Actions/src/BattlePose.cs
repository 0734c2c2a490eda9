using System;
using MsgPack.Serialization;
using NetUtils;
/// <summary>
/// Pet with no behaviour of its own beyond the base.
/// </summary>
[Serializable]
public class BattlePose : Passive
	{
	}
