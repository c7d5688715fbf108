// Stand-in for Unity IAP (UnityEngine.Purchasing) and the store behind it.
// The store lists the products the game's catalog (Data/IAPProductCatalog.json) names, at the catalog's prices, and answers unpaid:
// every InitiatePurchase ends in OnPurchaseFailed(PaymentDeclined). Only an explicit call to StoreController.CompletePurchase (a test's own call) pays.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum AndroidStore { GooglePlay }
    public enum PurchaseProcessingResult { Pending }
    public enum PurchaseFailureReason { PaymentDeclined, DuplicateTransaction }
    public enum InitializationFailureReason { NoProductsAvailable }

    #region Catalog

    public class StoreID
    {
        public string store;
        public string id;
    }

    public class ProductCatalogItem
    {
        public string id;
        public ProductType type;
        public decimal price;
        [JsonProperty("storeIDs")] private List<StoreID> storeIDs = new List<StoreID>();

        public ICollection<StoreID> allStoreIDs
        {
            get { return storeIDs; }
        }
    }

    public class ProductCatalog
    {
        [JsonProperty("products")] private List<ProductCatalogItem> products = new List<ProductCatalogItem>();

        public ICollection<ProductCatalogItem> allProducts
        {
            get { return products; }
        }

        // The catalog that ships with the game; an empty catalog when the file is missing.
        public static ProductCatalog LoadDefaultCatalog()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Data", "IAPProductCatalog.json");
            if (!File.Exists(path))
            {
                return new ProductCatalog();
            }
            return JsonConvert.DeserializeObject<ProductCatalog>(File.ReadAllText(path)) ?? new ProductCatalog();
        }
    }

    #endregion

    #region Configuration

    public class IDs
    {
        private readonly Dictionary<string, string> idByStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
            {
                idByStore[store] = id;
            }
        }

        internal string ForStore(string store)
        {
            string id;
            return idByStore.TryGetValue(store, out id) ? id : null;
        }
    }

    public class StandardPurchasingModule
    {
        internal string StoreName { get; private set; }

        public static StandardPurchasingModule Instance(AndroidStore store)
        {
            return new StandardPurchasingModule { StoreName = store.ToString() };
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly StandardPurchasingModule module;
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        private ConfigurationBuilder(StandardPurchasingModule module)
        {
            this.module = module;
        }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder(module);
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            return AddProduct(id, type, null);
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeSpecificId = storeIDs != null ? storeIDs.ForStore(module.StoreName) : null;
            products.Add(new ProductDefinition(id, storeSpecificId ?? id, type));
            return this;
        }
    }

    #endregion

    #region Products

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }

        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; private set; }
        public string localizedPriceString { get; private set; }

        internal ProductMetadata(decimal price, string priceString)
        {
            localizedPrice = price;
            localizedPriceString = priceString;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }

        // The store lists a product when the catalog has it (prices are in US dollars).
        internal Product(ProductDefinition definition, ProductCatalogItem listing)
        {
            this.definition = definition;
            availableToPurchase = listing != null;
            decimal price = listing != null ? listing.price : 0m;
            metadata = new ProductMetadata(price, listing != null ? "$" + price.ToString("0.00", CultureInfo.InvariantCulture) : string.Empty);
        }
    }

    public class ProductCollection
    {
        private readonly List<Product> products;

        internal ProductCollection(List<Product> products)
        {
            this.products = products;
        }

        public Product WithID(string id)
        {
            return products.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }
    }

    #endregion

    #region Store

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            ProductCatalog catalog = ProductCatalog.LoadDefaultCatalog();
            List<Product> products = builder.products
                .Select(d => new Product(d, catalog.allProducts.FirstOrDefault(item => item.id == d.id)))
                .ToList();

            if (!products.Any(p => p.availableToPurchase))
            {
                Console.WriteLine("[billing] " + builder.module.StoreName + ": no products available");
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }

            StoreController controller = new StoreController(listener, builder.module.StoreName, products);
            Console.WriteLine("[billing] " + builder.module.StoreName + ": " + products.Count(p => p.availableToPurchase) + " products listed");
            listener.OnInitialized(controller, controller);
        }
    }

    // The store: nobody pays here, so purchases are declined unless a caller completes one with CompletePurchase.
    public class StoreController : IStoreController, IExtensionProvider, IAppleExtensions
    {
        // The controller handed to the last listener that UnityPurchasing.Initialize initialised.
        public static StoreController Current { get; private set; }

        private readonly IStoreListener listener;
        private readonly string storeName;
        private readonly List<Product> owned = new List<Product>();

        public ProductCollection products { get; private set; }

        internal StoreController(IStoreListener listener, string storeName, List<Product> products)
        {
            this.listener = listener;
            this.storeName = storeName;
            this.products = new ProductCollection(products);
            Current = this;
        }

        // The game offers only products the store lists.
        public void InitiatePurchase(Product product)
        {
            Console.WriteLine("[billing] purchase " + product.definition.id + " (" + product.metadata.localizedPriceString + "): payment declined");
            listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }

        // The buyer pays for the product: the store makes a receipt and hands the purchase to the listener.
        public void CompletePurchase(string productId)
        {
            Product product = products.WithID(productId);
            if (product == null || !product.availableToPurchase)
            {
                throw new ArgumentException("The store does not list " + productId, nameof(productId));
            }

            string token = Guid.NewGuid().ToString("N");
            string json = JsonConvert.SerializeObject(new Dictionary<string, string> { { "productId", product.definition.storeSpecificId }, { "purchaseToken", token } });
            string payload = JsonConvert.SerializeObject(new Dictionary<string, string> { { "json", json }, { "signature", string.Empty } });
            product.transactionID = token;
            product.receipt = JsonConvert.SerializeObject(new Dictionary<string, string> { { "Store", storeName }, { "TransactionID", token }, { "Payload", payload } });
            if (product.definition.type != ProductType.Consumable && !owned.Contains(product))
            {
                owned.Add(product);
            }
            Console.WriteLine("[billing] purchase " + productId + " (" + product.metadata.localizedPriceString + "): paid");
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public void ConfirmPendingPurchase(Product product)
        {
            Console.WriteLine("[billing] purchase " + product.definition.id + ": confirmed");
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T extension ? extension : default(T);
        }

        // Restoring hands the products the buyer owns to the listener again.
        public void RestoreTransactions(Action<bool> callback)
        {
            Console.WriteLine("[billing] restore: " + owned.Count + " owned products");
            foreach (Product product in owned)
            {
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
            callback?.Invoke(true);
        }
    }

    #endregion
}
