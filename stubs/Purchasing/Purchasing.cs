// Stand-in for Unity IAP (UnityEngine.Purchasing): no store; every purchase is declined unless a test sets UnityPurchasing.StandInPays.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable
    }

    public enum InitializationFailureReason
    {
    }

    public enum PurchaseFailureReason
    {
        UserCancelled
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public class Product
    {
    }

    public class PurchaseEventArgs
    {
    }

    public class ProductCollection
    {
        internal Dictionary<string, Product> byId = new Dictionary<string, Product>();

        public Product WithID(string id)
        {
            return byId.GetValueOrDefault(id);
        }
    }

    public interface IExtensionProvider
    {
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal ProductCollection products = new ProductCollection();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.byId[id] = new Product();
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // A test sets this to make the store pay (ProcessPurchase) instead of declining.
        public static bool StandInPays;

        // Initialises at once with the products in the builder.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store { listener = listener, products = builder.products };
            // Calls back at once, inside Initialize, whereas Unity IAP reports initialisation
            // later and asynchronously.
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider
        {
            public IStoreListener listener;

            public ProductCollection products { get; set; }

            public void InitiatePurchase(Product product)
            {
                if (StandInPays)
                {
                    // The returned result is ignored here, while Unity IAP delivers a purchase
                    // again as long as ProcessPurchase returns Pending.
                    listener.ProcessPurchase(new PurchaseEventArgs());
                }
                else
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                }
            }
        }
    }
}
