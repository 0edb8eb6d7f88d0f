// Plain stand-in for the in-app store library (UnityEngine.Purchasing); the store itself is not
// here. Own code, written from the game's calls. The store answers unpaid: initialization
// succeeds with the products it is given, every purchase fails (PurchasingUnavailable) and a
// restore succeeds and finds nothing. Only a test's own call may change that, through
// StoreStandIn.PurchasesSucceed. Callbacks run at once, inside the call that causes them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId ?? id;
            this.type = type;
        }

        public ProductDefinition(string id, ProductType type) : this(id, id, type)
        {
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public ProductMetadata() : this("", "", "", "", 0m)
        {
        }

        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }
    }

    public class Product
    {
        public Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata ?? new ProductMetadata();
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; internal set; }

        /// <summary>A JSON object once the product was bought, else null.</summary>
        public string receipt { get; internal set; }

        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly Product[] products;

        public ProductCollection(IEnumerable<Product> products)
        {
            this.products = products.ToArray();
        }

        public Product[] all
        {
            get { return products; }
        }

        public Product WithID(string id)
        {
            return products.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    /// <summary>The way in to the stand-in store, for the host and for tests.</summary>
    public static class StoreStandIn
    {
        /// <summary>
        /// Test-only switch, false by default; nothing in the game or the host sets it. While it is
        /// false no purchase goes through. When a test sets it, a purchase is delivered to
        /// ProcessPurchase with a receipt, and a restore delivers the non-consumables bought before.
        /// </summary>
        public static bool PurchasesSucceed = false;

        /// <summary>
        /// Starts the store for listener with these products (each available to purchase); the
        /// listener's OnInitialized is called at once.
        /// </summary>
        public static IStoreController Initialize(IStoreListener listener, IEnumerable<Product> products)
        {
            Store store = new Store(listener, products);
            listener.OnInitialized(store, store);
            return store;
        }

        public static IStoreController Initialize(IStoreListener listener, params ProductDefinition[] products)
        {
            return Initialize(listener, products.Select(d => new Product(d, new ProductMetadata())));
        }

        private sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener listener;
            private readonly ProductCollection collection;
            /// <summary>
            /// Unconfirmed purchases live only in this Store object, so a later Initialize starts
            /// with none; Unity IAP instead delivers unconfirmed purchases to ProcessPurchase again
            /// on the next start, and nothing here does.
            /// </summary>
            private readonly List<Product> pending = new List<Product>();
            private readonly List<Product> owned = new List<Product>();
            private int transactions;

            public Store(IStoreListener listener, IEnumerable<Product> products)
            {
                this.listener = listener;
                collection = new ProductCollection(products);
            }

            public ProductCollection products
            {
                get { return collection; }
            }

            public void InitiatePurchase(string productId)
            {
                Product product = collection.WithID(productId);
                if (product == null)
                {
                    // Unknown id: the failure carries a bare product with that id.
                    Product unknown = new Product(new ProductDefinition(productId, ProductType.Consumable), null);
                    unknown.availableToPurchase = false;
                    listener.OnPurchaseFailed(unknown, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                InitiatePurchase(product);
            }

            public void InitiatePurchase(Product product)
            {
                if (product == null || !product.availableToPurchase)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                if (!PurchasesSucceed)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
                    return;
                }
                if (pending.Contains(product))
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
                    return;
                }
                transactions++;
                product.transactionID = "standin-" + transactions;
                product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID
                    + "\",\"productId\":\"" + product.definition.storeSpecificId + "\",\"Payload\":\"\"}";
                if (product.definition.type != ProductType.Consumable && !owned.Contains(product))
                {
                    owned.Add(product);
                }
                Deliver(product);
            }

            public void ConfirmPendingPurchase(Product product)
            {
                pending.Remove(product);
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return this is T extension ? extension : default(T);
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                if (PurchasesSucceed)
                {
                    foreach (Product product in owned.ToArray())
                    {
                        Deliver(product);
                    }
                }
                if (callback != null)
                {
                    callback(true);
                }
            }

            private void Deliver(Product product)
            {
                if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending)
                {
                    if (!pending.Contains(product))
                    {
                        pending.Add(product);
                    }
                }
                else
                {
                    pending.Remove(product);
                }
            }
        }
    }
}
