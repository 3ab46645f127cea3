// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing service. No store is reachable here, so it
// answers unpaid: the products the game adds are kept and handed back on initialisation, but none is
// available to purchase, none has a receipt or a price, and a purchase that is started fails.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, Unknown }
    public enum PurchaseProcessingResult { Complete, Pending }

    public interface IPurchasingModule { }
    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly List<KeyValuePair<string, string>> ids = new List<KeyValuePair<string, string>>();
        public void Add(string id, string store) => ids.Add(new KeyValuePair<string, string>(id, store));
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ProductDefinition
    {
        public string id, storeSpecificId;
    }

    public class ProductMetadata
    {
        public string localizedPriceString = "", isoCurrencyCode = "";
        public decimal localizedPrice;
    }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata = new ProductMetadata();
        /// <summary>
        /// Always false in this stub; in Unity IAP it is true for a product the store offers for
        /// sale.
        /// </summary>
        public bool availableToPurchase => false;
        /// <summary>
        /// Always false here, so no product reads as owned; Unity IAP reports true once the store
        /// holds a receipt for it.
        /// </summary>
        public bool hasReceipt => false;
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public class ConfigurationBuilder
    {
        internal readonly ProductCollection products = new ProductCollection();
        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type) => AddProduct(id, type, null);
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            if (products.WithID(id) == null)
                products.all.Add(new Product { definition = new ProductDefinition { id = id, storeSpecificId = storeIDs?.FirstOrDefault().Key ?? id } });
            return this;
        }
    }

    class StoreController : IStoreController, IExtensionProvider
    {
        public ProductCollection products { get; set; }
        public IStoreListener listener;
        /// <summary>
        /// Every purchase fails on the next frame with PurchasingUnavailable; Unity IAP opens the
        /// store's purchase flow instead.
        /// </summary>
        public void InitiatePurchase(Product product) =>
            Engine.Schedule(null, 0, () => listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable));
    }

    public static class UnityPurchasing
    {
        /// <summary>Hands the listener its controller on a later frame, as the store's answer comes back.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var controller = new StoreController { products = builder.products, listener = listener };
            Engine.Schedule(null, 0, () => listener.OnInitialized(controller, controller));
        }
    }
}
