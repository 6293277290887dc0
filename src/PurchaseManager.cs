/*
 * Start sets up Unity IAP with two non-consumable products, and OnInitialized keeps the controller
 * and extension provider it hands back. Until both are kept, IsInitialized is false and buy and
 * restore requests do nothing. The store reports each granted purchase through ProcessPurchase,
 * which saves a PlayerPrefs flag, sets the matching static switch and completes the purchase.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Mivalix.Ads;

/// <summary>
/// In-app purchases of the menu: remove ads and the all time boost. Only a purchase the store
/// processes as paid grants its product.
/// </summary>
public class PurchaseManager : MonoBehaviour, IStoreListener
{
	/// <summary>
	/// Start registers these ids with the builder, and ProcessPurchase matches them.
	/// </summary>
	const string NoAdsProduct = "removead";
	const string AllTimeBoostProduct = "alltimeboost";

	IStoreController storeController;
	IExtensionProvider storeExtensionProvider;

	void Start()
	{
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		builder.AddProduct(NoAdsProduct, ProductType.NonConsumable);
		builder.AddProduct(AllTimeBoostProduct, ProductType.NonConsumable);
		UnityPurchasing.Initialize(this, builder);
	}

	/// <summary>
	/// Both references are set together in OnInitialized, so after OnInitializeFailed this stays
	/// false.
	/// </summary>
	public bool IsInitialized()
	{
		return storeController != null && storeExtensionProvider != null;
	}

	public void PurchaseNoAds()
	{
		BuyProduct(NoAdsProduct);
	}

	public void PurchaseAllTimeBoost()
	{
		BuyProduct(AllTimeBoostProduct);
	}

	/// <summary>
	/// Before initialization the request is dropped with no failure message.
	/// </summary>
	void BuyProduct(string productId)
	{
		if (IsInitialized())
		{
			storeController.InitiatePurchase(productId);
		}
	}

	/// <summary>
	/// Asks the App Store to restore earlier purchases; each one comes back through ProcessPurchase.
	/// </summary>
	public void RestorePurchases()
	{
		if (IsInitialized())
		{
			storeExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions(result =>
			{
				Debug.Log("RestorePurchases: " + result);
			});
		}
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		storeController = controller;
		storeExtensionProvider = extensions;
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("Purchasing initialization failed: " + error);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		// An unknown product id grants nothing but is still completed.
		switch (args.purchasedProduct.definition.id)
		{
			case NoAdsProduct:
				PlayerPrefs.SetInt("NoAds", 1);
				AdManager.noAds = true;
				break;
			case AllTimeBoostProduct:
				PlayerPrefs.SetInt("AllTimeBoost", 1);
				Constants.allTimeBoost = true;
				break;
		}
		// Complete tells the store the grant is saved, so the store does not deliver it again.
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		// Every failure reason, a user cancel included, shows this same message.
		MenuManager.me.message = "PURCHASE FAILED!\n\nThe purchase did not go through.";
	}
}
