// Stand-in for the Localytics Unity SDK (LocalyticsUnity): the static Localytics API, each call written to the log; RegionInfo and NotificationCampaignInfo bases.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LocalyticsUnity
{
	public static class Localytics
	{
		public enum ProfileScope { Application, Organization }

		public delegate void LocalyticsDidTagEvent(string eventName, Dictionary<string, string> attributes, long customerValueIncrease);
		public delegate void LocalyticsSessionWillOpen(bool isFirst, bool isUpgrade, bool isResume);
		public delegate void LocalyticsSessionDidOpen(bool isFirst, bool isUpgrade, bool isResume);
		public delegate void LocalyticsSessionWillClose();

		public static event LocalyticsDidTagEvent OnLocalyticsDidTagEvent;
		/// <summary>
		/// None of the three session events is ever raised in this stub; the SDK raises them as
		/// sessions open and close once RegisterForAnalyticsEvents has run.
		/// </summary>
		public static event LocalyticsSessionWillOpen OnLocalyticsSessionWillOpen;
		public static event LocalyticsSessionDidOpen OnLocalyticsSessionDidOpen;
		public static event LocalyticsSessionWillClose OnLocalyticsSessionWillClose;

		/// <summary>
		/// Calls are logged whatever this is set to; in the SDK it only switches the SDK's own
		/// debug output.
		/// </summary>
		public static bool LoggingEnabled { get; set; }

		static void Log(string text) => Debug.Log("[Localytics] " + text);

		public static void RegisterForAnalyticsEvents() => Log("registered for analytics events");
		public static void RegisterForMessagingEvents() => Log("registered for messaging events");
		/// <summary>
		/// Nothing is recorded or sent: each of these calls only writes a log line, while the SDK
		/// keeps sessions and uploads data.
		/// </summary>
		public static void OpenSession() => Log("open session");
		public static void Upload() => Log("upload");
		public static void SetCustomDimension(int dimension, string value) => Log("custom dimension " + dimension + " = " + value);
		public static void SetCustomerId(string customerId) => Log("customer id " + customerId);
		public static void SetProfileAttribute(string attributeName, string attributeValue, ProfileScope scope = ProfileScope.Application) =>
			Log("profile attribute " + attributeName + " = " + attributeValue + " (" + scope + ")");

		public static void TagEvent(string eventName, Dictionary<string, string> attributes = null, long customerValueIncrease = 0)
		{
			Log("event " + eventName + (attributes == null ? "" : " {" + string.Join(", ", attributes.Select(kv => kv.Key + ": " + kv.Value)) + "}"));
			if (OnLocalyticsDidTagEvent != null) OnLocalyticsDidTagEvent(eventName, attributes ?? new Dictionary<string, string>(), customerValueIncrease);
		}
	}

	// The custom dimension slots the game fills (slot 2 is the session group, set by number).
	public enum LocalyticsDimension
	{
		player_level = 0,
		current_chapter = 1,
		friends_amount = 3,
		social_network = 4,
		Age = 5,
		Gender = 6,
		shopper_type = 7
	}

	public class RegionInfo { }

	public class NotificationCampaignInfo { }
}
