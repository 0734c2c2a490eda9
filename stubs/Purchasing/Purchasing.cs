// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that answers every purchase as failed/unpaid, unless a test called StandInStore.SetPaid for that product.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum PurchaseProcessingResult { Complete, Pending }

	public interface IPurchasingModule { }
	public interface IExtensionProvider { }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void ConfirmPendingPurchase(Product product);
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
		public static StandardPurchasingModule Instance() => instance;
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		/// <summary>
		/// The modules are ignored: every builder feeds the same in-process store.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id, ProductType type)
		{
			this.id = id;
			this.type = type;
		}

		public string id { get; }
		public ProductType type { get; }
	}

	// The stand-in store has no price list: every product shows a price of 0.
	public class ProductMetadata
	{
		public decimal localizedPrice => 0m;
		public string isoCurrencyCode => "USD";
		public string localizedPriceString => "$0.00";
	}

	public class Product
	{
		internal Product(ProductDefinition definition) { this.definition = definition; }

		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; } = new ProductMetadata();
		/// <summary>
		/// Always true here; in Unity IAP it is false for a product the store did not offer.
		/// </summary>
		public bool availableToPurchase => true;
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }
		public bool hasReceipt => !string.IsNullOrEmpty(receipt);
	}

	public class ProductCollection
	{
		internal ProductCollection(Product[] all) { this.all = all; }

		public Product[] all { get; }
		public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
		public Product purchasedProduct { get; }
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			StandInStore.Controller = new StandInStore.StoreController(listener, builder.products.Select(d => new Product(d)).ToArray());
			Debug.Log("[Unity IAP] store stand-in initialized with " + builder.products.Count + " products (unpaid)");
			// The listener hears back at once, inside this call, with null extensions and never
			// through OnInitializeFailed; Unity IAP answers later, once the store has replied,
			// with a real extension provider.
			listener.OnInitialized(StandInStore.Controller, null);
		}
	}

	// The billing switch for tests: a purchase succeeds only for a product a test's own SetPaid call made paid (once per call).
	public static class StandInStore
	{
		static readonly List<string> paid = new List<string>();
		static readonly HashSet<string> issuedReceipts = new HashSet<string>();
		static int transactions;

		public static IStoreController Controller { get; internal set; }

		public static void SetPaid(string productId) => paid.Add(productId);

		internal static bool IsIssued(string receipt) => receipt != null && issuedReceipts.Contains(receipt);

		internal sealed class StoreController : IStoreController
		{
			readonly IStoreListener listener;

			public StoreController(IStoreListener listener, Product[] products)
			{
				this.listener = listener;
				this.products = new ProductCollection(products);
			}

			public ProductCollection products { get; }

			public void InitiatePurchase(Product product)
			{
				if (!paid.Remove(product.definition.id))
				{
					Debug.Log("[Unity IAP] purchase of " + product.definition.id + " declined (unpaid)");
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				var transaction = "STANDIN." + (++transactions);
				var purchase = JsonConvert.SerializeObject(new Dictionary<string, string>
				{
					{ "orderId", transaction }, { "packageName", Application.identifier }, { "productId", product.definition.id },
					{ "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() }, { "purchaseState", "0" }, { "purchaseToken", "standin-token-" + transaction }
				});
				var payload = JsonConvert.SerializeObject(new Dictionary<string, string> { { "json", purchase }, { "signature", "" } });
				product.transactionID = transaction;
				product.receipt = JsonConvert.SerializeObject(new Dictionary<string, string> { { "Store", "GooglePlay" }, { "TransactionID", transaction }, { "Payload", payload } });
				issuedReceipts.Add(product.receipt);
				// The returned result is ignored, so a Pending answer is neither kept nor
				// delivered again on the next start as Unity IAP does, and ConfirmPendingPurchase
				// only logs; the receipt's signature is also left empty.
				listener.ProcessPurchase(new PurchaseEventArgs(product));
			}

			public void ConfirmPendingPurchase(Product product) => Debug.Log("[Unity IAP] confirmed " + product.definition.id + " " + product.transactionID);
		}
	}
}
