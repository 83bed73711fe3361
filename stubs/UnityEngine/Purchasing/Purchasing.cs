// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that initialises with the products the code registers and declines
// every purchase (PaymentDeclined) unless a test sets StoreStandIn.Pays.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> m_Dic = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores) m_Dic[store] = id;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => m_Dic.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
        public ProductDefinition(string id, ProductType type) : this(id, id, type) { }
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
        public override bool Equals(object obj) => obj is ProductDefinition d && d.id == id;
        public override int GetHashCode() => id.GetHashCode();
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; }
        public ProductDefinition definition { get; }
        /// <summary>
        /// Always true in this stub; in Unity IAP it follows the product metadata the store
        /// returned and is false for a product the store does not offer.
        /// </summary>
        public bool availableToPurchase => true;
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
        public bool hasReceipt => !string.IsNullOrEmpty(receipt);
    }

    public class ProductCollection
    {
        private readonly Product[] m_Products;
        internal ProductCollection(Product[] products) { m_Products = products; }
        public Product[] all => m_Products;
        public Product WithID(string id) => m_Products.FirstOrDefault(p => p.definition.id == id);
    }

    public class ConfigurationBuilder
    {
        private ConfigurationBuilder() { }
        /// <summary>
        /// Both module arguments are ignored here, whereas Unity IAP uses the modules to choose
        /// which store the builder configures.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
        public HashSet<ProductDefinition> products { get; } = new HashSet<ProductDefinition>();
        public ConfigurationBuilder AddProduct(string id, ProductType type) => AddProduct(id, type, null);

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // Takes the first store ID listed, whatever the platform, while Unity IAP uses the ID
            // registered for the store actually in use.
            string storeId = storeIDs?.Select(p => p.Value).FirstOrDefault() ?? id;
            products.Add(new ProductDefinition(id, storeId, type));
            return this;
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; }
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public static class UnityPurchasing
    {
        private sealed class IAPUtil : MonoBehaviour { }
        private static IAPUtil s_Util;

        /// <summary>Runs a store answer on the next frame, from the IAP's own hidden host object as the real plugin does.</summary>
        private static void Later(Action answer)
        {
            if (s_Util == null)
            {
                var go = new GameObject("IAPUtil");
                Object.DontDestroyOnLoad(go);
                s_Util = go.AddComponent<IAPUtil>();
            }
            s_Util.StartCoroutine(Run(answer));
        }

        private static IEnumerator Run(Action answer)
        {
            yield return null;
            answer();
        }

        /// <summary>Initialises the store with the builder's products; the listener hears OnInitialized (or OnInitializeFailed when there are none) on the next frame.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, new ProductCollection(builder.products.Select(d => new Product(d)).ToArray()));
            Later(() =>
            {
                if (store.products.all.Length == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(store, store);
            });
        }

        private sealed class Store : IStoreController, IExtensionProvider
        {
            private readonly IStoreListener m_Listener;
            private bool m_Busy;

            public Store(IStoreListener listener, ProductCollection products) { m_Listener = listener; this.products = products; }

            public ProductCollection products { get; }

            public void InitiatePurchase(string productId)
            {
                Product product = products.WithID(productId);
                if (product == null) Later(() => m_Listener.OnPurchaseFailed(new Product(new ProductDefinition(productId ?? string.Empty, ProductType.Consumable)), PurchaseFailureReason.ProductUnavailable));
                else InitiatePurchase(product);
            }

            public void InitiatePurchase(Product product)
            {
                if (m_Busy)
                {
                    Later(() => m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
                    return;
                }
                m_Busy = true;
                Later(() =>
                {
                    m_Busy = false;
                    if (!StoreStandIn.Pays)
                    {
                        m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                        return;
                    }
                    product.transactionID = "standin." + Guid.NewGuid().ToString("N");
                    product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + product.definition.storeSpecificId + "\"}";
                    m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
                });
            }

            /// <summary>
            /// Empty in this stub: nothing is finished with any store, unlike Unity IAP, which
            /// completes a purchase that ProcessPurchase left Pending.
            /// </summary>
            public void ConfirmPendingPurchase(Product product) { }

            /// <summary>
            /// Store implements no IStoreExtension, so every call gets null here, whereas Unity IAP
            /// returns the extension registered for that type.
            /// </summary>
            public T GetExtension<T>() where T : IStoreExtension => this is T t ? t : default(T);
        }
    }
}

namespace UnityEngine.StandIn
{
    /// <summary>The store stand-in's switch, set only by a test: true makes a purchase pay (ProcessPurchase with a receipt and a transaction id).</summary>
    public static class StoreStandIn
    {
        public static bool Pays;
    }
}
