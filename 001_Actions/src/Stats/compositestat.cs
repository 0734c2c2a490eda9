/*
 * A stat made of several stats whose composed values are joined with " / ", so values 10 and 20
 * read "10 / 20". An empty list gives an empty string, and no next value is offered.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using MsgPack.Serialization;

namespace Stats
	{
	[Serializable]
	public class CompositeStat : AbilityStat
		{
		[MessagePackMember (0)]
		[MessagePackRuntimeCollectionItemType]
		public List<AbilityStat> stats = new List<AbilityStat> ();

		public override string ComposeValue<T> (CardContainerBase info, T impl)
			{
			string result = string.Empty;
			for (int i = 0; i < stats.Count; i++)
				{
				if (i > 0)
					{
					result += " / ";
					}
				result += stats [i].ComposeValue (info, impl);
				}
			return result;
			}

		public override string ComposeNextValue<T> (CardContainerBase info, T impl)
			{
			return string.Empty;
			}
		}
	}
