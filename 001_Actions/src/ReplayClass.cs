/*
 * Holds replay and battle-result data. LevelReplay records timed inputs and can pack itself into a
 * fixed binary layout in the machine's byte order, encoded as Base64. DeSerialize reads that
 * layout back in the same order. The MessagePack member indices mark fields for a MessagePack
 * serializer, separately from this format.
 */
using System;
using System.Collections.Generic;
using System.IO;

using MsgPack.Serialization;

	public class BattleResult {
		public bool victory;
		public float playerHp;
		public LevelSteps level;
		public int killCount;
	}


	[Serializable]
	public class TimedInput {
		[MessagePackMember(0)]
		public InputType action;

		[MessagePackMember(1)]
		public int parameter;

		[MessagePackMember(2)]
		public long time;

		public TimedInput() {
		}

		/// <summary>
		/// Writes 16 bytes: action and parameter as 4-byte ints, then time as an 8-byte long, the
		/// order DeSerialize reads them in.
		/// </summary>
		public void Serialize(MemoryStream stream) {
			stream.Write(BitConverter.GetBytes((int) action), 0, 4);
			stream.Write(BitConverter.GetBytes(parameter), 0, 4);
			stream.Write(BitConverter.GetBytes(time), 0, 8);
		}
	}

	[Serializable]
	public class LevelReplay {
		[MessagePackMember(0)]
		public bool isVictory;

		[MessagePackMember(1)]
		public int levelId = -1;

		[MessagePackMember(2)]
		public int locationId = -1;

		[MessagePackMember(3)]
		public GameMode mode;

		[MessagePackMember(4)]
		public GeneratedLevelSave levelGeneratedData;

		[MessagePackMember(5)]
		public int randomSeed = -1;

		[MessagePackMember(6)]
		public List<TimedInput> timedInput = new List<TimedInput>();
		
		[MessagePackMember(7)]
		public List<int> randomDeck = new List<int>();
		
		/// <summary>
		/// Has no MessagePack index but is the second byte of the Base64 format.
		/// </summary>
		public bool resurrected;

		public LevelReplay() {
		}

		public void AddAction(InputType act, int param, long time) {
			timedInput.Add(new TimedInput {
				action = act,
				parameter = param,
				time = time
			});
		}

		/// <summary>
		/// Layout: 1 byte each for isVictory and resurrected, then 4 bytes each for mode, levelId,
		/// locationId and randomSeed. Next come a 4-byte count with 4 bytes per deck entry and a
		/// 4-byte count with 16 bytes per input; levelGeneratedData is not written. An empty deck
		/// and no inputs give 26 bytes, or 36 Base64 characters.
		/// </summary>
		public string Serialize() {
			var stream = new MemoryStream();
			stream.Write(BitConverter.GetBytes(isVictory), 0, 1);
			stream.Write(BitConverter.GetBytes(resurrected), 0, 1);
			stream.Write(BitConverter.GetBytes((int) mode), 0, 4);
			stream.Write(BitConverter.GetBytes(levelId), 0, 4);
			stream.Write(BitConverter.GetBytes(locationId), 0, 4);
			stream.Write(BitConverter.GetBytes(randomSeed), 0, 4);
			stream.Write(BitConverter.GetBytes(randomDeck.Count), 0, 4);
			foreach (int i in randomDeck)
			{
				stream.Write(BitConverter.GetBytes(i), 0, 4);
			}
			stream.Write(BitConverter.GetBytes(timedInput.Count), 0, 4);
			foreach (TimedInput input in timedInput) {
				input.Serialize(stream);
			}
			return Convert.ToBase64String(stream.ToArray());
		}

		/// <summary>
		/// Entries are appended to randomDeck and timedInput, so this expects a fresh instance;
		/// each boolean comes from byte 0 of the 4-byte buffer, which its one-byte read refills.
		/// </summary>
		public void DeSerialize(string data) {
			var bytearr4 = new byte[4];
			var bytearr8 = new byte[8];
			var stream = new MemoryStream(Convert.FromBase64String(data));
			stream.Read(bytearr4, 0, 1);
			isVictory = BitConverter.ToBoolean(bytearr4, 0);
			stream.Read(bytearr4, 0, 1);
			resurrected = BitConverter.ToBoolean(bytearr4, 0);
			stream.Read(bytearr4, 0, 4);
			mode = (GameMode) BitConverter.ToInt32(bytearr4, 0);
			stream.Read(bytearr4, 0, 4);
			levelId = BitConverter.ToInt32(bytearr4, 0);
			stream.Read(bytearr4, 0, 4);
			locationId = BitConverter.ToInt32(bytearr4, 0);
			stream.Read(bytearr4, 0, 4);
			randomSeed = BitConverter.ToInt32(bytearr4, 0);
			stream.Read(bytearr4, 0, 4);
			int cards = BitConverter.ToInt32(bytearr4, 0);
			for (int i = 0; i < cards; i++)
			{
				stream.Read(bytearr4, 0, 4);
				randomDeck.Add(BitConverter.ToInt32(bytearr4, 0));
			}
			stream.Read(bytearr4, 0, 4);
			int num1 = BitConverter.ToInt32(bytearr4, 0);
			timedInput.Capacity = num1;
			for (int index = 0; index < num1; ++index) {
				var input = new TimedInput();
				stream.Read(bytearr4, 0, 4);
				input.action = (InputType) BitConverter.ToInt32(bytearr4, 0);
				stream.Read(bytearr4, 0, 4);
				input.parameter = BitConverter.ToInt32(bytearr4, 0);
				stream.Read(bytearr8, 0, 8);
				input.time = BitConverter.ToInt64(bytearr8, 0);
				timedInput.Add(input);
			}
		}

		/// <summary>
		/// Scans from the end, so only the most recent input of that type is removed; nothing
		/// changes if none matches.
		/// </summary>
		public void RemoveLast(InputType inputType)
		{
			for (int num = timedInput.Count-1; num >= 0; num--)
			{
				if (timedInput[num].action == inputType)
				{
					timedInput.RemoveAt(num);
					break;
				}
			}
		}
	}
