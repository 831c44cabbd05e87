// Stand-in for Unity's in-app purchasing and the store behind it, which can't run here.
// It answers unpaid: every purchase is declined unless a test's own call sets UnityPurchasing.takesPayment.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason { PaymentDeclined }

    public enum InitializationFailureReason { PurchasingUnavailable }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        void InitiatePurchase(string productId);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class Product
    {
        public string id;
        public ProductType type;
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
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
        internal readonly List<Product> products = new List<Product>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new Product { id = id, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static bool takesPayment;
        static readonly HashSet<string> owned = new HashSet<string>();

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store { listener = listener, products = builder.products };
            // Calls OnInitialized at once, before Initialize returns, whereas Unity's store
            // answers later.
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            public IStoreListener listener;
            public List<Product> products;

            public void InitiatePurchase(string productId)
            {
                Product product = products.Find(p => p.id == productId);
                if (!takesPayment)
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                else if (listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product }) == PurchaseProcessingResult.Complete)
                    owned.Add(productId);
            }

            public T GetExtension<T>()
            {
                // Returns the store itself cast to T, so only interfaces the store implements can
                // be asked for.
                return (T)(object)this;
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                // Replays ProcessPurchase only for non-consumables bought through this class.
                // Owned is static, so purchases survive scene reloads within one process, and the
                // callback always reports success.
                foreach (Product product in products)
                {
                    if (product.type == ProductType.NonConsumable && owned.Contains(product.id))
                        listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                }
                callback(true);
            }
        }
    }
}
