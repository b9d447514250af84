// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that lists the products it is given with a
// price, initializes on the next frame, answers every purchase unpaid (OnPurchaseFailed with
// PaymentDeclined) unless a test has set UnityPurchasing.PayNextPurchase, and restores nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }

    public enum PurchaseProcessingResult { Complete }

    public enum PurchaseFailureReason { PaymentDeclined }

    public enum InitializationFailureReason { PurchasingUnavailable }

    public interface IPurchasingModule { }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        /// <summary>
        /// The modules are ignored here. In Unity IAP they choose the store that the builder
        /// configures.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.Add(new ProductDefinition { id = id, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Set by a test only: the next purchase is paid (ProcessPurchase) instead of declined.
        public static bool PayNextPurchase;

        /// <summary>
        /// Prices are a fixed cycle, given by each product's position in the builder, so the
        /// seventh product gets "0,99 €" again. Unity IAP reads localized prices from the store
        /// instead.
        /// </summary>
        static readonly string[] prices = { "0,99 €", "1,99 €", "4,99 €", "9,99 €", "19,99 €", "49,99 €" };

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = new List<Product>();
            foreach (var d in builder.definitions)
                products.Add(new Product
                {
                    definition = d,
                    metadata = new ProductMetadata { localizedPriceString = prices[products.Count % prices.Length] },
                    availableToPurchase = true
                });
            var store = new Store(listener, products.ToArray());
            Action once = null;
            once = () =>
            {
                EngineHost.FrameStart -= once;
                listener.OnInitialized(store, store);
            };
            EngineHost.FrameStart += once;
        }

        sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;

            public Store(IStoreListener listener, Product[] products)
            {
                this.listener = listener;
                this.products = new ProductCollection { all = products };
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(Product product)
            {
                Debug.Log("store: purchase " + product.definition.id);
                if (PayNextPurchase)
                {
                    PayNextPurchase = false;
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                }
                else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }

            public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

            public void RestoreTransactions(Action<bool> callback)
            {
                Debug.Log("store: restore transactions: nothing to restore");
                callback(true);
            }
        }
    }
}
