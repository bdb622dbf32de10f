/*
 * Sets up Unity IAP with three consumable credit packs and one non-consumable ads removal, and
 * turns completed purchases into credits or the ads-removed flag through GameValues. The first
 * instance to wake becomes the static Instance and survives scene loads; later copies destroy
 * themselves, and only the kept one builds the product catalogue in Start. Unity IAP then calls
 * back OnInitialized, which stores the controller, fills ProductMetadataDict and sets InitDone;
 * until then every Buy method finds no controller and shows the purchase-failed pop-up. A purchase
 * goes from BuyProductID through InitiatePurchase to ProcessPurchase or OnPurchaseFailed.
 */
using System.Collections.Generic;
using GameControl;
using UI;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// In-app store for the credit packs and the ads removal, on Unity IAP. Kept across scenes, so the pause menu and the
/// game-over screen reach it too.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
    #region DATA FIELDS

    public static Purchaser Instance;
    /// <summary>
    /// Set only by OnInitialized and never cleared here, so it stays false if initialisation fails.
    /// </summary>
    public static bool InitDone;

    /// <summary>
    /// The same constants name the products in Start and select the reward in ProcessPurchase, so a
    /// new pack needs both an AddProduct line and a matching case.
    /// </summary>
    public const string k60creditsConsumable = "credits_60";
    public const string k180creditsConsumable = "credits_180";
    public const string k600creditsConsumable = "credits_600";
    public const string kRemoveAdsNonConsumable = "remove_ads";

    /// <summary>
    /// Store metadata (prices) by product id, filled once the store is initialised.
    /// </summary>
    public Dictionary<string, ProductMetadata> ProductMetadataDict = new Dictionary<string, ProductMetadata>();

    /// <summary>
    /// Null until OnInitialized runs, and BuyProductID treats null as nothing available to buy.
    /// </summary>
    private IStoreController _storeController;

    #endregion

    #region UNITY METHODS

    private void Awake()
    {
        // When a scene holding another Purchaser loads, that copy removes its whole GameObject, so
        // the first one stays the only store listener.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        // A copy that destroyed itself in Awake doesn't initialise the store again.
        if (Instance != this)
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(k60creditsConsumable, ProductType.Consumable);
        builder.AddProduct(k180creditsConsumable, ProductType.Consumable);
        builder.AddProduct(k600creditsConsumable, ProductType.Consumable);
        builder.AddProduct(kRemoveAdsNonConsumable, ProductType.NonConsumable);
        // Initialisation is asynchronous: the result comes later through OnInitialized or
        // OnInitializeFailed, with this object as the listener.
        UnityPurchasing.Initialize(this, builder);
    }

    #endregion

    #region BUY

    public void Buy60creditsConsumable()
    {
        BuyProductID(k60creditsConsumable);
    }

    public void Buy180creditsConsumable()
    {
        BuyProductID(k180creditsConsumable);
    }

    public void Buy600creditsConsumable()
    {
        BuyProductID(k600creditsConsumable);
    }

    public void BuyRemoveAdsNonConsumable()
    {
        BuyProductID(kRemoveAdsNonConsumable);
    }

    private void BuyProductID(string productId)
    {
        // Before initialisation, or for an id the store did not return, product is null; both
        // cases end in the failure pop-up below instead of an exception.
        Product product = _storeController != null ? _storeController.products.WithID(productId) : null;

        if (product == null || !product.availableToPurchase)
        {
            Debug.Log("Purchaser: " + productId + " is not available for purchase");
            PopUpManager.TurnOnPurchaseFailedPopUp();
            return;
        }

        // The outcome arrives later through ProcessPurchase or OnPurchaseFailed, not as a return
        // value.
        _storeController.InitiatePurchase(product);
    }

    #endregion

    #region IStoreListener

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        _storeController = controller;

        foreach (Product product in controller.products.all)
        {
            // The metadata carries the store's localised price strings; assigning by indexer
            // replaces an entry for a repeated id instead of throwing.
            ProductMetadataDict[product.definition.id] = product.metadata;
        }

        InitDone = true;
        Debug.Log("Purchaser: store initialised");
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Purchaser: store initialisation failed: " + error);
    }

    /// <summary>
    /// Rewards are granted here before Complete is returned, which tells Unity IAP the purchase is
    /// finished so a consumable can be bought again; an unknown id is still completed with nothing
    /// granted.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        switch (args.purchasedProduct.definition.id)
        {
            case k60creditsConsumable:
                GameValues.AddCredits(60);
                break;
            case k180creditsConsumable:
                GameValues.AddCredits(180);
                break;
            case k600creditsConsumable:
                GameValues.AddCredits(600);
                break;
            case kRemoveAdsNonConsumable:
                // Unity IAP can deliver the non-consumable here more than once, for instance when
                // it restores purchases, and each call just sets the flag again.
                GameValues.SetAdsRemoved();
                break;
            default:
                Debug.Log("Purchaser: unknown product " + args.purchasedProduct.definition.id);
                break;
        }

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("Purchaser: purchase of " + product.definition.id + " failed: " + failureReason);
        // A user cancelling also arrives here as a failure reason, so the pop-up shows in that
        // case too.
        PopUpManager.TurnOnPurchaseFailedPopUp();
    }

    #endregion
}
