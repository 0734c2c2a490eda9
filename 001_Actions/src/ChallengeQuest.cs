/*
 * Record tying a location id and quest id to a percent cell that starts at 0 with
 * DateTime.MinValue.
 */
using System;
using UniRx;
using MsgPack.Serialization;

public class ChallengeQuest
{
	public string locationId;
	public string questId;
	
	public Cell<int, DateTime> percent = new Cell<int, DateTime>(0, DateTime.MinValue);
}
