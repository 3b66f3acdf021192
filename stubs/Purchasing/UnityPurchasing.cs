// Stand-in for Unity IAP: the configuration builder and UnityPurchasing.Initialize, which answers
// at once from StoreCatalogue; purchases are declined unless a test called PayForTest.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> ProductIds = new List<string>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public void AddProduct(string id, ProductType type)
        {
            // The product type is ignored, so consumable and non-consumable products behave alike,
            // unlike in Unity IAP.
            ProductIds.Add(id);
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            List<Product> products = new List<Product>();
            bool anyListed = false;
            foreach (string id in builder.ProductIds)
            {
                string price;
                if (StoreCatalogue.Prices.TryGetValue(id, out price))
                {
                    anyListed = true;
                }
                else
                {
                    price = null;
                }
                products.Add(new Product(id, price));
            }

            if (!anyListed)
            {
                Debug.Log("[store] initialize failed: no registered product is in the catalogue");
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            Debug.Log("[store] initialized with " + products.Count + " products");
            // The listener is called synchronously inside Initialize, while Unity IAP reports
            // initialization later, asynchronously.
            listener.OnInitialized(new StoreController(listener, products), new ExtensionProvider());
        }

        private class StoreController : IStoreController
        {
            private readonly IStoreListener listener;

            public StoreController(IStoreListener listener, List<Product> products)
            {
                this.listener = listener;
                this.products = new ProductCollection(products);
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(Product product)
            {
                StoreCatalogue.AttemptedPurchases.Add(product.definition.id);
                if (StoreCatalogue.Pays)
                {
                    Debug.Log("[store] purchase paid (test): " + product.definition.id);
                    // The returned result is ignored, so a Pending answer is never kept, replayed
                    // or confirmed later as Unity IAP would do.
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    Debug.Log("[store] purchase declined: " + product.definition.id);
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
            }
        }

        private class ExtensionProvider : IExtensionProvider
        {
        }
    }
}
