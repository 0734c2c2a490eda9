// Stand-in for the Adjust SDK (com.adjust.sdk): AdjustEvent and Adjust.trackEvent, each event written to the log.
using UnityEngine;

namespace com.adjust.sdk
{
	public class AdjustEvent
	{
		internal readonly string eventToken;
		internal double? revenue;
		internal string currency;
		internal string transactionId;

		public AdjustEvent(string eventToken) { this.eventToken = eventToken; }

		public void setRevenue(double amount, string currency)
		{
			revenue = amount;
			this.currency = currency;
		}

		public void setTransactionId(string transactionId) { this.transactionId = transactionId; }
	}

	public static class Adjust
	{
		/// <summary>
		/// Only logs the event; the Adjust SDK sends it to Adjust's servers.
		/// </summary>
		public static void trackEvent(AdjustEvent adjustEvent)
		{
			Debug.Log("[Adjust] event " + adjustEvent.eventToken
				+ (adjustEvent.revenue.HasValue ? " revenue " + adjustEvent.revenue.Value + " " + adjustEvent.currency : "")
				+ (adjustEvent.transactionId != null ? " transaction " + adjustEvent.transactionId : ""));
		}
	}
}
