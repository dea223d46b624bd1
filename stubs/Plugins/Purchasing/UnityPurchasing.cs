// Stand-in for Unity IAP's UnityPurchasing: initializes the stand-in store with the configured products, one frame later.
namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { ExistingPurchasePending, ProductUnavailable, PaymentDeclined }

    /// <summary>The game's side of the store: told of initialization, purchases and failures.</summary>
    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public static class UnityPurchasing
    {
        /// <summary>Builds the store with the builder's products and answers the listener in the next frame.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore store = new StandInStore(listener, builder.m_products);
            StandInCallbacks.Later(() =>
            {
                if (builder.m_products.Count == 0) { listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable); }
                else { listener.OnInitialized(store, store); }
            });
        }
    }
}
