using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UniRx;
using UnityEngine;

public class PurchaseAPI : IStoreListener
{
	static IStoreController m_StoreController;          // The Unity Purchasing system.
	static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.
	
	private bool initialized;
	
	private bool initCalled = false;
	
	public Stream<string> purchasedItem = new Stream<string>();
	
	public static Cell<bool> processingPurchase = new Cell<bool>(false);
	
	public void Init()
	{
		if (initCalled)
			return;
		
		initCalled = true;
		
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		
		builder.AddProduct("com.minevex.bear.fisful_of_crystals_2", ProductType.Consumable);
		builder.AddProduct("com.minevex.bear.box_of_crystals_5", ProductType.Consumable);
		builder.AddProduct("com.minevex.bear.case_of_crystals_10", ProductType.Consumable);
		builder.AddProduct("com.minevex.bear.suitcase_of_crystals_20", ProductType.Consumable);
		builder.AddProduct("com.minevex.bear.chest_of_crystals_30", ProductType.Consumable);
		builder.AddProduct("com.minevex.bear.barrel_of_crystals_50", ProductType.Consumable);
		builder.AddProduct("com.minevex.bear.wagon_of_crystals_70", ProductType.Consumable);
		builder.AddProduct("com.minevex.bear.truck_of_crystals_100", ProductType.Consumable);
		
		UnityPurchasing.Initialize(this, builder);
	}
	
	public bool GetInitialized()
	{
		return initialized;
	}
	
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;
		initialized = true;
	}
	
	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Logger.Say(error);
	}
	
	public float GetPrice(string id)
	{
		var prod = m_StoreController.products.all.FirstOrDefault(p => p.definition.id == id);
		
		if (prod != null)
		{
			Logger.Say("Product = " + prod.definition.id + ", price = " + prod.metadata.localizedPrice, true);
			return (float)prod.metadata.localizedPrice;
		}
		
		return 0;
	}
	
	public string GetCurrency(string id)
	{
		var prod = m_StoreController.products.all.FirstOrDefault(p => p.definition.id == id);
		
		if (prod != null)
		{
			Logger.Say("Product = " + prod.definition.id + ", price = " + prod.metadata.localizedPrice, true);
			return prod.metadata.isoCurrencyCode;
		}
		
		return string.Empty;
	}
	
	public string GetLocalizePriceString(string id)
	{
		var prod = m_StoreController.products.all.FirstOrDefault(p => p.definition.id == id);
		
		if (prod != null)
		{
			Logger.Say("Product = " + prod.definition.id + ", price = " + prod.metadata.localizedPrice, true);
			return prod.metadata.localizedPriceString;
		}
		
		return string.Empty;
	}
	
	public void BuyProductID(string productId)
	{
		if (processingPurchase.value)
			return;
		
		if (GetInitialized())
		{
			Product product = m_StoreController.products.WithID(productId);

			if (product != null && product.availableToPurchase)
			{
				Logger.Say(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
				
				processingPurchase.value = true;
				m_StoreController.InitiatePurchase(product);
			}
			else
			{
				Logger.Say("BuyProductID: {0} FAIL. Not purchasing product, either is not found or is not available for purchase", productId);
			}
		}
		else
		{
			Logger.Say("BuyProductID FAIL. Not initialized.");
		}
	}
	
	public void Consume(string id, string receipt, bool needsConsumption)
	{
		var product = m_StoreController.products.all.FirstOrDefault(
			p => p.hasReceipt && p.receipt == receipt);

		Logger.Say("Trying to consume: "+receipt);
		Logger.Say("Suggested to consume: "+(product != null ? product.transactionID : "null"));
		Logger.Say("All products: ");
		foreach (var p in m_StoreController.products.all)
		{
			Logger.Say("::: "+p.definition.id + ", "+p.hasReceipt+", "+p.receipt);
		}
		
		if (product != null)
		{
			Logger.Say("#confirm pending purchase");
			
			m_StoreController.ConfirmPendingPurchase(product);
			
			if (needsConsumption)
			{
				purchasedItem.Send(id);

				AnalyticsUtils.instance.SendPurchase(product.definition.id, "crystals", product.metadata.localizedPrice.ToString(), 0.7f, product.transactionID);
			}
		}
		else
		{
			Logger.Say("#Trying to consume invalid item : "+receipt);
		}
		
		processingPurchase.value = false;
	}
	
	private void ApplyOnServer(Product p)
	{
		Dictionary<string,string> data = null;
		
		#if UNITY_ANDROID
		var dict = JsonConvert.DeserializeObject<Dictionary<string,string>>(p.receipt);
		var dicpl = JsonConvert.DeserializeObject<Dictionary<string,string>>(dict["Payload"]);
		data = JsonConvert.DeserializeObject<Dictionary<string,string>>(dicpl["json"]);
		#endif
		
		var validator = new CrossPlatformValidator(
			GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

		validator.Validate(p.receipt);
		#if UNITY_ANDROID
		Logger.Say("Reciept: "+p.receipt);
		Logger.Say("Purchase token: "+data.ContainsKey("purchaseToken"));
		#endif
		Logger.Say("Purchasing "+p.definition.id + ", available " +p.availableToPurchase);

		var disp = new CompositeDisposable();
		
		GameController.instance.connectionStep
			.Where(step => step == ConnectionStep.Connected)
			.Listen(() => 
			{
				Debug.Log("send purchase message");
				
				new PurchaseMessage()
				{
					itemId = p.definition.id,
					#if UNITY_ANDROID
					purchaseToken = data["purchaseToken"],
					#endif
					receipt = p.receipt,
				}.Send();
			})
			.AddTo(disp);

		ServerController.instance.receavedMessages
			.Where(message => message is PurchaseResponse)
			.Listen(resp => 
			{
				var resPurchase = (PurchaseResponse)resp;

				if (resPurchase.receipt == p.receipt)
				{
					Debug.Log("dispose purchase message");
					disp.Dispose();
				}	
				
				if (resPurchase.purchaseResult == PurchaseResult.Checked || resPurchase.purchaseResult == PurchaseResult.AlreadyConsumed)
				{
					Consume(resPurchase.itemId, resPurchase.receipt, resPurchase.purchaseResult != PurchaseResult.AlreadyConsumed);
				}
			})
			.AddTo(disp);
	}
	
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		try
		{
			ApplyOnServer(e.purchasedProduct);
		}
		catch (IAPSecurityException)
		{
			Debug.Log("Invalid receipt, not unlocking content");
			processingPurchase.value = false;
			return PurchaseProcessingResult.Complete;
		}
		
		return PurchaseProcessingResult.Pending;
	}
	
	public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
	{
		Logger.Say("#Failed purchase "+i.definition.id + ", available " + i.availableToPurchase + ", reason: "+p);
		
		GameController.instance.loader.ShowLoader(false);
		
		if (p == PurchaseFailureReason.ExistingPurchasePending || p == PurchaseFailureReason.DuplicateTransaction)
		{
			Logger.Say("Re-applying purchase...");
			
			ApplyOnServer(i);
		}
		else
			processingPurchase.value = false;
	}
}
