using System;
using UnityEngine;

using UnityEngine.Purchasing;
using UnityEngine.UI;
public class IAPManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Both store references are static, so they outlive any one manager and are shared by every
    /// instance.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    public static IAPManager instance;

    /// <summary>
    /// Each ID is both registered with the builder and matched in ProcessPurchase, so a change here
    /// affects both.
    /// </summary>
    public static string PRODUCT_NO_ADS = "noads";
    public static string PRODUCT_Gold1 = "gold1";
    public static string PRODUCT_Gold2 = "gold2";
    public static string PRODUCT_Gold3 = "gold3";
    public int gold1Amount;
    public Text gold1Text;
    public int gold2Amount;
    public Text gold2Text;
    public int gold3Amount;
    public Text gold3Text;
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // The first manager stays in instance; this one only logs and is not destroyed.
            Debug.Log("Found Another IAPManager Destroying this one in " + gameObject.name);
        }
    }
    void Start()
    {
        // A manager created after initialization has finished reuses the static controller instead
        // of initializing again.
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
        

    }

    /// <summary>
    /// Needs an initialized store controller and all three price texts assigned; OnInitialized
    /// calls it at that point.
    /// </summary>
    public void UpdateStorePricesLocalized()
    {
        gold1Text.text = GetLocalizedPrice(PRODUCT_Gold1);
        gold2Text.text = GetLocalizedPrice(PRODUCT_Gold2);
        gold3Text.text = GetLocalizedPrice(PRODUCT_Gold3);
    }

    string GetLocalizedPrice(string productId)
    {

        // Only valid after initialization, and productId must be one of the IDs registered with
        // the builder, because WithID has no product to return for anything else.
        Product product = m_StoreController.products.WithID(productId);

        return product.metadata.localizedPriceString;
    }

    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.
        builder.AddProduct(PRODUCT_Gold1, ProductType.Consumable);
        // Gold packs are consumable, so they can be bought repeatedly.
        builder.AddProduct(PRODUCT_Gold2, ProductType.Consumable);
        builder.AddProduct(PRODUCT_Gold3, ProductType.Consumable);
        // No-ads is non-consumable, so the store treats it as owned once bought.
        builder.AddProduct(PRODUCT_NO_ADS, ProductType.NonConsumable);

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Both references are set together only in OnInitialized, so a pending or failed
    /// initialization reads as not initialized.
    /// </summary>
    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyGold1()
    {
        BuyProductID(PRODUCT_Gold1);
    }
    public void BuyGold2()
    {
        BuyProductID(PRODUCT_Gold2);
    }
    public void BuyGold3()
    {
        BuyProductID(PRODUCT_Gold3);
    }
    public void BuyNoAds()
    {
        BuyProductID(PRODUCT_NO_ADS);
    }
    void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                // The purchase result arrives later through ProcessPurchase or OnPurchaseFailed,
                // not on this call.
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                // asynchronously.
                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }


    // --- IStoreListener

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");
        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        // Localized prices exist only once the store has initialized, so the labels are filled
        // here.
        UpdateStorePricesLocalized();


    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// The coin amounts come from the inspector fields, and PlayerScript.instance must exist
    /// whenever the store delivers a purchase.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A product has been purchased by this user.
        if (String.Equals(args.purchasedProduct.definition.id, PRODUCT_Gold1, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            PlayerScript.instance.AddCoins(gold1Amount);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, PRODUCT_Gold2, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            PlayerScript.instance.AddCoins(gold2Amount);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, PRODUCT_Gold3, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            PlayerScript.instance.AddCoins(gold3Amount);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, PRODUCT_NO_ADS, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            PlayerScript.instance.RemoveAds();

        }
        // Or ... an unknown product has been purchased by this user.
        else
        {
            // An unrecognized product still falls through to Complete below, so the store will not
            // deliver it again.
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch.
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Logs the store-specific ID rather than the general ID used elsewhere in this class.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
    }

}
