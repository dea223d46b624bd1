/*
 * Runs the token shop window, where each of four buttons buys a fixed product id through the
 * in-app purchase manager. A purchase shows a loading overlay, sends the store receipt to the
 * server for validation, then confirms or cancels the store transaction, shows a result dialog and
 * logs a Firebase event. The window closes from the close button, the blocker widget, the back key
 * or after the success dialog, and every close is a no-op while m_blockInput is set.
 */
using UnityEngine;
using System.Collections.Generic;
using Firebase.Analytics;

public class WindowTokenOffers : ScreenBase
{
    [Header("WindowTokenOffers:", order = 2)]
    public UIBuyButtonTokens m_buttonOffer1;
    public UIBuyButtonTokens m_buttonOffer2;
    public UIBuyButtonTokens m_buttonOffer3;
    public UIBuyButtonTokens m_buttonOffer4;

    /// <summary>
    /// Only OnDisable clears this flag here, so a block set while the window is open ends when the
    /// window is disabled.
    /// </summary>
    public bool m_blockInput = false;

    /// <summary>
    /// Refreshes all four offer buttons; the window does not call this itself.
    /// </summary>
    public void SetupTokenOffers()
    {
        m_buttonOffer1.SetupButtonTokens();
        m_buttonOffer2.SetupButtonTokens();
        m_buttonOffer3.SetupButtonTokens();
        m_buttonOffer4.SetupButtonTokens();

    }


	// Use this for initialization
	void Start ()
    {
        m_uiBlockerWidget.onButtonClick += ButtonCloseClick;
	}

    // Update is called once per frame
    void LateUpdate ()
    {
        // The back key closes the window only when no modal dialog is counted as open.
        if (m_modalDialogActiveCounter == 0)
        {
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    ButtonCloseClick();
                    return;
                }
            }
        }
    }
    void OnDisable()
    {
        m_blockInput = false;
    }

    /// <summary>
    /// The store success callback forwards the receipt for server validation; only a validated
    /// purchase is confirmed with the store, and a rejected one is cancelled.
    /// </summary>
    void DoPurchase(string productName)
    {
        ManagerUIMain.instance.SetupLoadingOverlay(LoadingMessageType.PleaseWait);
        ManagerIAP.instance.PurchaseProduct(productName,
        delegate (string receipt, string transactionId)
        {
            ManagerNetwork.instance.ValidatePlayerPurchase(receipt, transactionId, productName
            , delegate (Pocket purchasedItems, Pocket playerPocket, List<GameOffer> gameOffers)
            {
                ManagerUIMain.instance.HideLoadingOverlay();
                ManagerIAP.instance.ConfirmPurchase();

                ManagerUIMain.instance.ShowDialogGeneric(DialogType.Information, string.Empty, Localization.Get("IAP_Success")
                , delegate(bool op)
                {
                    // The window closes once the success dialog is dismissed; the dialog's bool
                    // argument is ignored.
                    ButtonCloseClick();
                });
                // The purchase is logged with the product id and its price as returned by the IAP
                // manager.
                FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventEcommercePurchase, GameData.GetFirebaseParams(
                    new Parameter(FirebaseAnalytics.ParameterItemId, productName),
                    new Parameter(FirebaseAnalytics.ParameterPrice, ManagerIAP.instance.GetProductPriceByName(productName))));

            }
            , delegate (string errorCode)
            {
                ManagerUIMain.instance.HideLoadingOverlay();
                ManagerUIMain.instance.ShowDialogGeneric(DialogType.Information, string.Empty, Localization.Get("IAP_Error") + g_Misc.GetLastErrorMsg());
                ManagerIAP.instance.CancelPurchase();
	                FirebaseAnalytics.LogEvent("purchase_error", GameData.GetFirebaseParams(
	                    new Parameter(FirebaseAnalytics.ParameterItemId, productName),
	                    new Parameter(FirebaseAnalytics.ParameterPrice, ManagerIAP.instance.GetProductPriceByName(productName)),
	                    new Parameter("error_code", errorCode)));
            }
            );
            // Returns true to the IAP manager after handing the receipt to ValidatePlayerPurchase;
            // the validation outcome comes through that call's two callbacks.
            return true;
        },
        delegate (string errorCode)
        {
            // A store-side failure never reaches server validation, so this path only shows the
            // error, hides the overlay and logs the error code.
            ManagerUIMain.instance.ShowDialogGeneric(DialogType.Information, string.Empty, Localization.Get("IAP_Error") + g_Misc.GetLastErrorMsg());
            ManagerUIMain.instance.HideLoadingOverlay();
            FirebaseAnalytics.LogEvent("purchase_error", GameData.GetFirebaseParams(
                    new Parameter(FirebaseAnalytics.ParameterItemId, productName),
                    new Parameter(FirebaseAnalytics.ParameterPrice, ManagerIAP.instance.GetProductPriceByName(productName)),
                    new Parameter("error_code", errorCode)));
        }
        );
    }
    public void ButtonOffer1Click()
    {
        ManagerSounds.Play("Button click");
        // Each offer button maps to its own product id, "tokens1" through "tokens4".
        DoPurchase("tokens1");
    }

    public void ButtonOffer2Click()
    {
        ManagerSounds.Play("Button click");
        DoPurchase("tokens2");
    }

    public void ButtonOffer3Click()
    {
        ManagerSounds.Play("Button click");
        DoPurchase("tokens3");
    }

    public void ButtonOffer4Click()
    {
        ManagerSounds.Play("Button click");
        DoPurchase("tokens4");
    }

    public override void ButtonCloseClick()
    {
        // Because the back key and blocker clicks both route here, a set m_blockInput stops every
        // close path, including the sound.
        if (m_blockInput)
            return;
        ManagerSounds.Play("Button close");

        base.ButtonCloseClick();
    }

}
