// Stand-in for Unity IAP receipt validation (UnityEngine.Purchasing.Security): accepts only receipts the stand-in store issued for a product a test set paid.
using System;

namespace UnityEngine.Purchasing.Security
{
	public class IAPSecurityException : Exception
	{
		public IAPSecurityException(string message) : base(message) { }
	}

	public interface IPurchaseReceipt
	{
		string productID { get; }
		string transactionID { get; }
	}

	sealed class PurchaseReceipt : IPurchaseReceipt
	{
		public string productID { get; set; }
		public string transactionID { get; set; }
	}

	public class CrossPlatformValidator
	{
		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

		public IPurchaseReceipt[] Validate(string unityIAPReceipt)
		{
			if (!StandInStore.IsIssued(unityIAPReceipt)) throw new IAPSecurityException("Receipt was not issued by the store");
			var receipt = Newtonsoft.Json.Linq.JObject.Parse(unityIAPReceipt);
			var purchase = Newtonsoft.Json.Linq.JObject.Parse((string)Newtonsoft.Json.Linq.JObject.Parse((string)receipt["Payload"])["json"]);
			return new IPurchaseReceipt[] { new PurchaseReceipt { productID = (string)purchase["productId"], transactionID = (string)receipt["TransactionID"] } };
		}
	}

	// Unity IAP generates these obfuscated store keys into the project; the stand-in holds none.
	public static class GooglePlayTangle
	{
		public static byte[] Data() => new byte[0];
	}

	public static class AppleTangle
	{
		public static byte[] Data() => new byte[0];
	}
}
