// Stand-in for Unity IAP (UnityEngine.Purchasing; the app stores are billing services, not here): the store never
// becomes available, so Initialize answers next frame with OnInitializeFailed and no purchase can be made or paid.
// Only a test's own call (e.g. IStoreListener.ProcessPurchase) can pass a purchase to the game.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Only Consumable exists in this stub; Unity's ProductType also has NonConsumable and
    /// Subscription.
    /// </summary>
    public enum ProductType { Consumable }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, Unknown }

    /// <summary>
    /// Only Complete exists in this stub; Unity also has Pending, for purchases confirmed later.
    /// </summary>
    public enum PurchaseProcessingResult { Complete }

    public interface IPurchasingModule { }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class Product
    {
        internal Product(string receipt) { this.receipt = receipt; }
        public string receipt { get; private set; }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; private set; }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> products = new List<string>();

        /// <summary>
        /// The modules are ignored in this stub and no store is configured from them, unlike Unity,
        /// which builds its store setup from the given modules.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(id);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Debug.Log("Unity IAP: no store here (" + builder.products.Count + " products); initialisation fails");
            Engine.NextFrame(() => listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable));
        }
    }
}
