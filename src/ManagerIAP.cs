/*
 * Wraps Unity IAP for consumable purchases. Awake registers one store product per
 * g_Globals.ProductName value and starts initialization with this object as listener, and
 * OnInitialized stores the controller that lookups and purchases need. PurchaseProduct saves the
 * caller's callbacks and starts a purchase. ProcessPurchase then reads the receipt JSON and passes
 * its Base64-encoded payload and transaction id to the success callback. A true result completes
 * the transaction at once; false leaves it pending until ConfirmPurchase or CancelPurchase.
 * m_purchaseInProgress is shared by these methods and blocks a second purchase until the store
 * answers.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Utils;

public class ManagerIAP : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Set by the first Awake; any later copy destroys itself, so the static keeps pointing at the
    /// first manager.
    /// </summary>
    public static ManagerIAP instance = null;

    /// <summary>
    /// Null until OnInitialized runs; GetProductByName and PurchaseProduct treat null as "not
    /// initialized yet".
    /// </summary>
    private IStoreController m_controller;
    private IAppleExtensions m_appleExtensions;
    /// <summary>
    /// Set when a purchase is started and cleared in ProcessPurchase or OnPurchaseFailed; while
    /// true, further PurchaseProduct calls return without invoking any callback.
    /// </summary>
    private bool m_purchaseInProgress;
    private Selectable m_InteractableSelectable;
    private PurchaseResultOk m_callbackPurchaseResultOk;
    private PurchaseResultError m_callbackPurchaseResultError;
    /// <summary>
    /// Product from the latest ProcessPurchase, kept so ConfirmPurchase can later confirm a
    /// transaction that was returned as Pending.
    /// </summary>
    private Product m_pendingPurchasedProduct;

    public Product GetProductByName(string pn)
    {
        // The game-side name goes through g_Globals.GetProductId to get the store id, which is
        // looked up in the controller's catalog.
        return (m_controller != null) ?
            m_controller.products.WithID(g_Globals.GetProductId(pn)) : null;
    }

    public string GetProductPriceByName(string pn)
    {
        Product p = GetProductByName(pn);
        // "?" is shown both before initialization and when the name maps to no product.
        return p != null ? p.metadata.localizedPriceString : "?";
    }

    public void PurchaseProduct(string pn, PurchaseResultOk callbackOk, PurchaseResultError callbackError)
    {
        if (m_purchaseInProgress) { return; }

        if (m_controller != null)
        {
            // Stored before the lookup so that later store events (ProcessPurchase,
            // OnPurchaseFailed) report to the most recent caller.
            m_callbackPurchaseResultOk = callbackOk;
            m_callbackPurchaseResultError = callbackError;

            Product product = GetProductByName(pn);
            if (product != null)
            {
                m_purchaseInProgress = true;
                m_controller.InitiatePurchase(product);
            }
            else { m_callbackPurchaseResultError("UnknownProduct"); }
        }
        else
        {
            // Before initialization the stored callbacks are left untouched and the error goes
            // only to the callback passed in.
            if (callbackError != null) { callbackError("NotInitialized"); }
        }
    }

//------------------------------------------------------------------------------------------
// API CALLBACKS
//------------------------------------------------------------------------------------------
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_controller = controller;
        m_appleExtensions = extensions.GetExtension<IAppleExtensions>();
        // Deferred purchases are only logged by OnDeferred; they do not clear
        // m_purchaseInProgress.
        m_appleExtensions.RegisterPurchaseDeferredListener(OnDeferred);
    }

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // Stored before any receipt check, so ConfirmPurchase or CancelPurchase can still act on a
        // rejected receipt.
        m_pendingPurchasedProduct = e.purchasedProduct;
        Debug.Log("Purchase OK:    " + e.purchasedProduct.definition.id);
        Debug.Log("Receipt:        " + e.purchasedProduct.receipt);
        Debug.Log("Transaction Id: " + e.purchasedProduct.transactionID);

        m_purchaseInProgress = false;
        // The receipt string is parsed as a JSON object whose "Payload" and "TransactionID" fields
        // are read below.
        Dictionary<string, object> receiptData = (Dictionary<string, object>)MiniJSON.Json.Deserialize(e.purchasedProduct.receipt);
        if (receiptData == null)
        {
            if (m_callbackPurchaseResultError != null)
            {
                m_callbackPurchaseResultError("NoReceipt");
            }
            // Complete tells the store to finish the transaction even though the game was told it
            // failed.
            return PurchaseProcessingResult.Complete;
        }

        string payload = (string)receiptData["Payload"];
        string transactionId = (string)receiptData["TransactionID"];
        if (payload.Length == 0 || transactionId.Length == 0)
        {
            if (m_callbackPurchaseResultError != null)
            {
                m_callbackPurchaseResultError("BadReceipt");
            }
            return PurchaseProcessingResult.Complete;
        }

        if (m_callbackPurchaseResultOk != null)
        {
            // Each field is UTF-8 encoded, then Base64 encoded; a payload of "ab" reaches the
            // callback as "YWI=". True finishes the transaction now, false keeps it pending for
            // ConfirmPurchase.
            if (m_callbackPurchaseResultOk(Convert.ToBase64String(Encoding.UTF8.GetBytes(payload)), Convert.ToBase64String(Encoding.UTF8.GetBytes(transactionId))))
            {
                return PurchaseProcessingResult.Complete;
            }
            else
            {
                return PurchaseProcessingResult.Pending;
            }
        }
        else
        {
            // With no success callback the transaction stays pending in the store.
            return PurchaseProcessingResult.Pending;
        }
    }

    public void ConfirmPurchase()
    {
        if (m_pendingPurchasedProduct != null)
        {
            // Tells the store to finish the transaction left Pending; the stored reference is
            // cleared whether or not one existed.
            m_controller.ConfirmPendingPurchase(m_pendingPurchasedProduct);
        }
        m_pendingPurchasedProduct = null;
    }

    public void CancelPurchase()
    {
        // Only forgets the product here; no call is made to the store.
        m_pendingPurchasedProduct = null;
    }

    public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
    {
        Debug.Log("Purchase failed: " + item.definition.id);
        Debug.Log(r);
        // Releases the purchase lock so a new PurchaseProduct call can go ahead.
        m_purchaseInProgress = false;
        if (m_callbackPurchaseResultError != null)
        {
            m_callbackPurchaseResultError("PurchaseFailed");
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Console.Log("Billing failed to initialize!");
        // Reasons not listed here only produce the general log line above.
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                Console.LogError("Is your App correctly uploaded on the relevant publisher console?");
                break;

            case InitializationFailureReason.PurchasingUnavailable:
                Console.Log("Billing disabled!");
                break;

            case InitializationFailureReason.NoProductsAvailable:
                Console.Log("No products available for purchase!");
                break;
        }
    }

//------------------------------------------------------------------------------------------
// CUSTOM METHODS
//------------------------------------------------------------------------------------------
	public void Awake()
    {
        if (instance == null) { instance = this; }
        else { Destroy(this); return; }

        // Keeps the manager and its store connection alive across scene loads.
        DontDestroyOnLoad(this);

        var module = StandardPurchasingModule.Instance();
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(module);

        // Every ProductName value becomes a consumable, so the catalog follows the enum.
        foreach (g_Globals.ProductName p in Enum.GetValues(typeof(g_Globals.ProductName)))
        {
            builder.AddProduct(g_Globals.GetProductId(p), ProductType.Consumable);
        }

        // Initialization is asynchronous; the outcome arrives through OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    void OnTransactionsRestored(bool success)
    {
        Debug.Log("Transactions restored.");
    }

    void OnDeferred(Product item)
    {
        Debug.Log("Purchase deferred: " + item.definition.id);
    }
}

/// <summary>
/// A completed purchase: the receipt's payload and transaction id (Base64); returns whether the game
/// accepted it.
/// </summary>
public delegate bool PurchaseResultOk(string payload, string transactionId);

/// <summary>
/// A failed purchase, with the error code.
/// </summary>
public delegate void PurchaseResultError(string errorCode);
