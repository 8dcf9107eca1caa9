// Stand-in for Unity IAP (UnityEngine.Purchasing) and the phone's billing service behind it. The
// store knows only the products the game configures, with empty store data (price 0, no currency,
// empty title and description). Nobody pays here: a purchase the game starts fails, and only a
// test's call to StoreStandIn.approvePurchase makes the store deliver one with a valid receipt
// (or with the forged receipt it is given, which the validator refuses).
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension {
    public interface IStoreExtension {
    }
}

namespace UnityEngine.Purchasing {
    public enum ProductType {
        Consumable
    }

    public enum PurchaseProcessingResult {
        Complete
    }

    public enum InitializationFailureReason {
    }

    public enum PurchaseFailureReason {
        PaymentDeclined
    }

    public class ProductDefinition {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
    }

    public class ProductMetadata {
        public decimal localizedPrice { get; internal set; }
        public string isoCurrencyCode { get; internal set; } = string.Empty;
        public string localizedTitle { get; internal set; } = string.Empty;
        public string localizedDescription { get; internal set; } = string.Empty;
    }

    public class Product {
        public ProductDefinition definition { get; } = new ProductDefinition();
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public bool availableToPurchase { get; internal set; } = true;
        public string receipt { get; internal set; }
    }

    public class ProductCollection {
        internal readonly List<Product> all = new List<Product>();

        /// <summary>The product of that id, or null.</summary>
        public Product WithID(string id) {
            return all.Find(p => p.definition.id == id);
        }
    }

    public interface IStoreController {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IStoreListener {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class PurchaseEventArgs {
        public Product purchasedProduct { get; }

        internal PurchaseEventArgs(Product purchasedProduct) {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public class StandardPurchasingModule {
        public static StandardPurchasingModule Instance() {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder {
        internal readonly ProductCollection products = new ProductCollection();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) {
            return new ConfigurationBuilder();
        }

        public void AddProduct(string id, ProductType type) {
            Product product = new Product();
            product.definition.id = id;
            product.definition.storeSpecificId = id;
            products.all.Add(product);
        }
    }

    public static class UnityPurchasing {
        /// <summary>Answers listener.OnInitialized at once.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
            StoreStandIn.current = new StoreStandIn(listener, builder.products);
            listener.OnInitialized(StoreStandIn.current, StoreStandIn.current);
        }
    }

    /// <summary>The store: controller and extension provider of the last Initialize.</summary>
    public class StoreStandIn : IStoreController, IExtensionProvider {
        internal static StoreStandIn current;
        /// <summary>Receipts the store issued; the validator accepts only these.</summary>
        internal static readonly HashSet<string> issuedReceipts = new HashSet<string>();
        private readonly IStoreListener listener;

        public ProductCollection products { get; }

        internal StoreStandIn(IStoreListener listener, ProductCollection products) {
            this.listener = listener;
            this.products = products;
        }

        /// <summary>Nobody pays: answers OnPurchaseFailed(PaymentDeclined) at once.</summary>
        public void InitiatePurchase(Product product) {
            listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }

        /// <summary>No store extensions here (default).</summary>
        public T GetExtension<T>() where T : IStoreExtension {
            return default(T);
        }

        /// <summary>
        /// TEST HOOK: the store approves a payment for productId (configured by the last
        /// Initialize) and answers the listener's ProcessPurchase with a new valid receipt; or,
        /// given a receipt, delivers that one as a tampered store would (the validator refuses it).
        /// </summary>
        public static PurchaseProcessingResult approvePurchase(string productId, string forgedReceipt = null) {
            Product product = current.products.WithID(productId);
            if (forgedReceipt != null) {
                product.receipt = forgedReceipt;
            } else {
                product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + Guid.NewGuid() + "\",\"ProductId\":\"" + productId + "\"}";
                issuedReceipts.Add(product.receipt);
            }
            return current.listener.ProcessPurchase(new PurchaseEventArgs(product));
        }
    }
}

namespace UnityEngine.Purchasing.Security {
    public class IAPSecurityException : Exception {
        public IAPSecurityException(string message) : base(message) {
        }
    }

    public class CrossPlatformValidator {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) {
        }

        /// <summary>Throws IAPSecurityException unless the store stand-in issued the receipt.</summary>
        public void Validate(string unityIAPReceipt) {
            if (!StoreStandIn.issuedReceipts.Contains(unityIAPReceipt)) {
                throw new IAPSecurityException("Invalid receipt");
            }
        }
    }
}
