// Stand-in for Unity IAP (UnityEngine.Purchasing): UnityPurchasing.Initialize answers OnInitialized on a later
// frame with every product added to the ConfigurationBuilder and its metadata (USD prices by the credit
// amount in the id: 60 -> 0.99, 180 -> 1.99, 600 -> 4.99, else 0.99). A purchase answers on a later frame:
// OnPurchaseFailed(PaymentDeclined), or ProcessPurchase when a test has set StoreStandIn.Pays.
using System.Collections.Generic;
using System.Linq;
using StandIns;

namespace UnityEngine.Purchasing
{
    /// <summary>Stand-in only: whether the store takes payment. Default false; only a test's own call sets it.</summary>
    public static class StoreStandIn
    {
        public static bool Pays;
    }

    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum InitializationFailureReason { }
    public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }

    public interface IStoreListener
    {
        /// <summary>
        /// This stub never calls it, because initialisation always succeeds here.
        /// </summary>
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IPurchasingModule { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        /// <summary>
        /// The modules are ignored, so no real store is chosen.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            // The product type is dropped, unlike Unity IAP, which keeps it in the definition;
            // consumables and non-consumables are handled alike here.
            products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id) { this.id = id; }
        public string id { get; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string currencyCode, decimal localizedPrice)
        {
            isoCurrencyCode = currencyCode; this.localizedPrice = localizedPrice;
        }
        public string isoCurrencyCode { get; }
        public decimal localizedPrice { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>
        /// Always true here; in Unity IAP it is false for products the store does not offer.
        /// </summary>
        public bool availableToPurchase => true;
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
            var store = new Store(listener, builder.products.Select(d => new Product(d, Store.Price(d))).ToArray());
            Debug.Log("[Store] initialising");
            Later.Run(() =>
            {
                if (listener is Object o && o == null) return;
                Debug.Log("[Store] initialised with " + store.products.all.Length + " products");
                listener.OnInitialized(store, store);
            });
        }
    }

    sealed class Store : IStoreController, IExtensionProvider
    {
        readonly IStoreListener listener;

        internal Store(IStoreListener listener, Product[] products)
        {
            this.listener = listener;
            this.products = new ProductCollection(products);
        }

        public ProductCollection products { get; }

        internal static ProductMetadata Price(ProductDefinition d)
        {
            var digits = new string(d.id.Where(char.IsDigit).ToArray());
            decimal price = digits == "180" ? 1.99m : digits == "600" ? 4.99m : 0.99m;
            return new ProductMetadata("USD", price);
        }

        public void InitiatePurchase(Product product)
        {
            bool pays = StoreStandIn.Pays;
            Debug.Log("[Store] purchase " + (product?.definition.id ?? "(unknown product)"));
            Later.Run(() =>
            {
                if (listener is Object o && o == null) return;
                if (product == null)
                {
                    listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
                }
                else if (pays)
                {
                    Debug.Log("[Store] paid " + product.definition.id);
                    // The returned result is ignored; Unity IAP keeps a purchase pending and
                    // delivers it again unless Complete is returned.
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    Debug.Log("[Store] payment declined " + product.definition.id);
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
            });
        }
    }
}
