// Stand-in for the app store behind Unity IAP: prices the products and answers every purchase unpaid unless a test sets it to pay.
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RegisterPurchaseDeferredListener(Action<Product> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        /// <summary>
        /// TEST-ONLY: when a test sets it, the next purchase is paid (ProcessPurchase with a receipt) and the
        /// switch goes back to false. Left false, as in the game, every purchase fails with PaymentDeclined.
        /// </summary>
        public static bool PayNextPurchase = false;

        /// <summary>Prices by the last part of the product id; other products cost the default.</summary>
        private static readonly Dictionary<string, string> m_prices = new Dictionary<string, string>
        {
            { "tokens1", "$0.99" }, { "tokens2", "$4.99" }, { "tokens3", "$9.99" }, { "tokens4", "$19.99" }, { "tokens5", "$49.99" },
        };
        private const string m_defaultPrice = "$0.99";
        private static readonly JsonSerializerOptions m_json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private readonly IStoreListener m_listener;
        private readonly List<Product> m_products = new List<Product>();
        private readonly HashSet<string> m_pending = new HashSet<string>();

        public ProductCollection products { get; private set; }

        internal StandInStore(IStoreListener listener, List<ProductDefinition> definitions)
        {
            m_listener = listener;
            foreach (ProductDefinition d in definitions)
            {
                string price;
                m_products.Add(new Product(d, m_prices.TryGetValue(d.id.Substring(d.id.LastIndexOf('.') + 1), out price) ? price : m_defaultPrice));
            }
            products = new ProductCollection(m_products);
        }

        /// <summary>Answers in the next frame: unpaid (PaymentDeclined) unless PayNextPurchase is set.</summary>
        public void InitiatePurchase(Product product)
        {
            bool pay = PayNextPurchase;
            PayNextPurchase = false;
            StandInCallbacks.Later(() =>
            {
                if (product == null || !m_products.Contains(product)) { m_listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable); }
                else if (m_pending.Contains(product.definition.id)) { m_listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending); }
                else if (!pay) { m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); }
                else
                {
                    product.transactionID = "GPA." + Guid.NewGuid().ToString("N");
                    product.receipt = MakeReceipt(product);
                    if (m_listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending) { m_pending.Add(product.definition.id); }
                }
            });
        }

        /// <summary>Finishes a purchase that ProcessPurchase left pending.</summary>
        public void ConfirmPendingPurchase(Product product)
        {
            if (product != null && m_pending.Remove(product.definition.id)) { Debug.Log("Store: transaction " + product.transactionID + " finished."); }
        }

        public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

        /// <summary>Apple's deferred purchases: this store (Google Play) never defers one, so the listener is never called.</summary>
        public void RegisterPurchaseDeferredListener(Action<Product> callback) { }

        /// <summary>Unity IAP's receipt: Store, TransactionID and Payload, the Payload being Google Play's purchase data and (empty) signature.</summary>
        private static string MakeReceipt(Product product)
        {
            string purchase = JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "orderId", product.transactionID }, { "productId", product.definition.id },
                { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }, { "purchaseState", 0 }, { "purchaseToken", Guid.NewGuid().ToString("N") },
            }, m_json);
            string payload = JsonSerializer.Serialize(new Dictionary<string, string> { { "json", purchase }, { "signature", string.Empty } }, m_json);
            return JsonSerializer.Serialize(new Dictionary<string, string> { { "Store", "GooglePlay" }, { "TransactionID", product.transactionID }, { "Payload", payload } }, m_json);
        }
    }
}
