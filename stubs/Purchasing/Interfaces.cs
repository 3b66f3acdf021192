// Stand-in for Unity IAP: the listener, controller and extension interfaces IAPManager uses.
namespace UnityEngine.Purchasing
{
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    /// <summary>
    /// This interface has no members here; the real one offers GetExtension for store-specific
    /// extensions.
    /// </summary>
    public interface IExtensionProvider
    {
    }
}
