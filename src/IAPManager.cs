using UnityEngine;
using TMPro;
using UnityEngine.Purchasing;

#if USE_IAP
public class IAPManager : MonoBehaviour, IStoreListener
{
	public static IAPManager instance;

	public PurchaseData[] purchaseDatas;
	public SpecialPurchaseData[] specialPurchaseDatas;

	private IStoreController controller;
	private IExtensionProvider extensions;
	private ConfigurationBuilder builder;

	public bool storeAvailable = false;

	private string lastPurchaseID;

	private string comString = "com.alviza.stormwars.";

	void Start()
	{		
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			instance = this;

			MyUtils.Log("Setting up IAP products", false);
			builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance ());

			//gems
			for (int i = 0; i < purchaseDatas.Length; i++)
			{
				string productID = comString + purchaseDatas[i].androidProductName;

				builder.AddProduct(productID, ProductType.Consumable);

				MyUtils.Log("added product:" + productID, false);
			}

			//special packs
			for (int i = 0; i < specialPurchaseDatas.Length; i++)
			{
				string productID = comString + specialPurchaseDatas[i].productName;

				builder.AddProduct(productID, ProductType.Consumable);
				
				MyUtils.Log("added product:" + productID, false);
			}

			Connect ();



		}
	}

	public void Connect()
	{
		if (storeAvailable == false)
		{
			MyUtils.Log("Connecting to Unity IAP", false);
			
			UnityPurchasing.Initialize(this, builder);
		}
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		MyUtils.Log("Unity IAP Initialized");
		
		this.controller = controller;
		this.extensions = extensions;
		
		storeAvailable = true;
	}

	public void StartPurchase(string productId)
	{
		MyUtils.Log("starting purchase, product id = " + productId);
		lastPurchaseID = productId;
		ServerManager.instance.LogPurchase(productId, 1, "purchase attempt");
		
		controller.InitiatePurchase(comString + productId);	
	}

	#region error handling
	public void OnInitializeFailed(InitializationFailureReason error)
	{
		switch(error)
		{
			case InitializationFailureReason.AppNotKnown :
				NotifyPopup.instance.Show("Unable to connect to the store. Error: app not known.", null, null);
			break;
			
			case InitializationFailureReason.NoProductsAvailable :
				NotifyPopup.instance.Show("App store error: no products are available to purchase!", null, null);
			break;
			
			case InitializationFailureReason.PurchasingUnavailable :
				NotifyPopup.instance.Show("Unable to connect to the store, some purchases will be unavailable.", null, null);
			break;
			
			default:
			break;
		}
		
		MyUtils.Log("Unity IAP error: " + error);
		storeAvailable = false;
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		MyUtils.Log("IAP Purchase being processed");

		
		byte[] bytes = System.Text.Encoding.ASCII.GetBytes(e.purchasedProduct.receipt);
		
		string base64 = System.Convert.ToBase64String(bytes);

		if (Application.platform == RuntimePlatform.Android)
			ServerManager.instance.ValidateReceipt("android", base64);
			

		if (Application.platform == RuntimePlatform.IPhonePlayer)
			ServerManager.instance.ValidateReceipt("apple", base64);
			
			
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
	{
		string reason = string.Empty;
		
		switch(p)
		{
			case PurchaseFailureReason.ExistingPurchasePending:
			reason = "Existing purchase is pending.";
			break;
			
			case PurchaseFailureReason.PaymentDeclined:
			reason = "Payment was declined.";
			break;
			
			case PurchaseFailureReason.ProductUnavailable :
			reason = "Product is unavailable.";
			break;
			
			case PurchaseFailureReason.PurchasingUnavailable:
			reason = "In-app purchasing has been disabled.";
			break;
			
			case PurchaseFailureReason.SignatureInvalid:
			reason = "Signature is invalid";
			break;
			
			case PurchaseFailureReason.Unknown:
			reason = "Unknown error";
			break;
			
			case PurchaseFailureReason.UserCancelled:
			reason = "canceled";
			break;
		}

		MyUtils.Log("IAP purchased failed: " + reason);

		ServerManager.instance.LogPurchase(lastPurchaseID, 1, "failed: code = " + (int)p);
		StoreSceneManager.instance.MobilePurchaseFailed(reason);
	}
	#endregion error handling
}
#endif
