/*
 * A damage stat with a localized name that prints its value truncated to an integer, so 12.7
 * prints as 12.
 */
using System;

namespace Stats
	{
	[Serializable]
	public class Damage : AbilityStat
		{
		public override string name { get { return Localization.GetLocale ("cardInfo.damage", LocalizationDataType.ui); } }
		public override string ToString ()
			{
			return ((int)value).ToString ();
			}

		}
	}
