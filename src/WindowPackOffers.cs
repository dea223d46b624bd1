/*
 * Sells and opens card packs. An offer button calls BuyPackOffer, its success callback opens the
 * pack through OpenPlayerPack, and SetupAnimPacks hands the new cards and stickers to
 * WindowPackAnims and switches the UI to OpenPacks. The m_closeAnimPacks flag is set true on
 * enable and cleared once a pack animation is set up, so OnDisable hides the anim window only when
 * no animation was started. During the tutorial Packs step the first offer button is highlighted
 * and Esc is ignored.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// WindowPackOffers:
/// </summary>
public class WindowPackOffers : ScreenBase 
{	
	[Header("WindowPackOffers:", order = 2)]	
	public UIBuyButtonPacks m_buttonOffer1;
	public UIBuyButtonPacks m_buttonOffer2;
	public UIBuyButtonPacks m_buttonOffer3;
	public UIBuyButtonPacks m_buttonOffer4;

	public WindowPackAnims m_animPacks;

	/// <summary>
	/// MonoBehaviour methods:
	/// </summary>
	void Start()
	{
        // Taps on the blocker widget close the screen through the same path as the close button,
        // tutorial handling included.
        m_uiBlockerWidget.onButtonClick += ButtonCloseClick;
	}	
	
	//
	// MonoBehaviour methods:
	// 
	private bool m_closeAnimPacks = true;
	protected override void OnEnable()
    {
        base.OnEnable();
		// Reset on each enable, so leaving the screen without starting a pack animation lets
		// OnDisable hide the anim window.
		m_closeAnimPacks = true;
		m_animPacks.SetVisible(false);
		if (ManagerTutorial.instance.IsTutorialOn() && ManagerTutorial.instance.GetCurMenuStep() == TutorialMenuStep.Packs)
		{
			ManagerUIMain.instance.m_screenTutorialHighlight.m_highlight.scale = new Vector3(6.0f, 2.5f, 1.0f);
			ManagerUIMain.instance.m_screenTutorialHighlight.m_highlight.follow = m_buttonOffer1.transform;
		}
    }

	void OnDisable()
	{		
		// Disable pack anims when return to main menu after tap to skip
		if (m_closeAnimPacks)
		{
			m_animPacks.SetVisible(false);
		}
	}		

	void Update()
	{	
		if (ManagerTutorial.instance.IsTutorialOn() && ManagerTutorial.instance.GetCurMenuStep() == TutorialMenuStep.Packs){return;}
		//Esc Key:
		if (m_modalDialogActiveCounter == 0)
		{			
			// Esc only closes on Android or in the Windows editor, and only while the modal dialog
			// counter is zero.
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
	
	// packNum starts at 1 (for total of 2 or 3,4 anim packs)
	private void SetupAnimPacks(int packNum, Deck newDeck, Sticker[] newStickers)
	{
		// SetupPackInfo returns false when the chosen pack slot is null; the flag then stays true
		// and the UI state is left unchanged.
		if (m_animPacks.SetupPackInfo(packNum, newDeck, newStickers))
		{
			m_closeAnimPacks = false;
			ManagerUIMain.instance.EnterState (UIState.OpenPacks);	//Packs anims
		}
	}

	//
	// UI:
	//	
	public void ButtonOffer1Click()
	{		
		ManagerSounds.Play("Button click");
		// The button's m_buttonNum is passed on as the one-based anim pack number used by
		// WindowPackAnims.
		ButtonOfferClick("S1", "0", m_buttonOffer1.m_buttonNum);
	}
	
	public void ButtonOffer2Click()
	{		
		ManagerSounds.Play("Button click");
		ButtonOfferClick("M1", "1", m_buttonOffer2.m_buttonNum);
	}
	
	public void ButtonOffer3Click()
	{		
		ManagerSounds.Play("Button click");
		ButtonOfferClick("L1", "2", m_buttonOffer3.m_buttonNum);
	}
	
	public void ButtonOffer4Click()
	{		
		ManagerSounds.Play("Button click");
		ButtonOfferClick("XL1", "3", m_buttonOffer4.m_buttonNum);
	}
	
	public void ButtonOpenChestClick()
	{
		ManagerSounds.Play("Button click");
		string offerId = "CHEST";
		string packType = "0";
		// The chest is always opened as pack type 0 and animated in pack slot 1.
		int animNum = 1;
		ManagerUIMain.instance.SetupLoadingOverlay(LoadingMessageType.PleaseWait);
		ManagerNetwork.instance.
			BuyPackOffer(offerId, 
			             (Packs purchasedPacks, Packs playerPacks1) => {
				//Open pack:
				ManagerNetwork.instance
					.OpenPlayerPack(packType, 
					                (Deck newCards, Deck playerDeck, Packs playerPacks2, Sticker[] newStickers, Sticker[] playerStickers) =>
					{
						//Setup anim pack:				
						SetupAnimPacks(animNum, newCards, newStickers);							
						//Open Packs:
						ManagerUIMain.instance.HideLoadingOverlay();
					}, 
					(string errorCode) =>
				{
					Console.Log("ERROR OPEN PACK "+packType+": " + errorCode);			
					// Codes containing E00 are treated as connection failures and get a dialog;
					// any other code is only logged before the overlay is hidden.
					if (errorCode.Contains("E00"))
					{
						// NO CONNECTION ERROR CODES:
						ManagerUIMain.instance.ShowDialogGeneric(DialogType.Information, string.Empty, Localization.Get("ErrorDialog_Connection_Msg") + g_Misc.GetLastErrorMsg(), null);
					}
					
					ManagerUIMain.instance.HideLoadingOverlay();
				});
			}, 
			(string errorCode) =>
			{
				Console.Log("ERROR BUY OFFER "+offerId+": " + errorCode);
				if (errorCode.Contains("E00"))
				{
					// NO CONNECTION ERROR CODES:
					ManagerUIMain.instance.ShowDialogGeneric(DialogType.Information, string.Empty, Localization.Get("ErrorDialog_Connection_Msg") + g_Misc.GetLastErrorMsg(), null);
				}
				
				ManagerUIMain.instance.HideLoadingOverlay();
			});
	}

	public void ButtonOfferClick(string packOfferId, string packType, int buttonNum)
	{	
		// Disable tuto highlight when click
		if (ManagerTutorial.instance.IsTutorialOn() && ManagerTutorial.instance.GetCurMenuStep() == TutorialMenuStep.Packs)
		{
			ManagerUIMain.instance.m_screenTutorialHighlight.SetVisible(false);
		}

		// Buy request (problem if player don't have enough seeds)
		ManagerUIMain.instance.SetupLoadingOverlay(LoadingMessageType.Loading);	
		ManagerNetwork.instance.
			BuyPackOffer(packOfferId, 
			             (Packs purchasedPacks, Packs playerPacks1) => {

				// Setup Open Pack (doesn't check money cos already did before)
				SetupOpenPack(packType, buttonNum, 
							  (string errorCode) =>
				{
					// If opening fails after a successful purchase, the tutorial highlight and
					// currency bars are hidden. This screen is closed, main menu state is set with
					// a forced leave, and a reconnection attempt starts.
					if (ManagerUIMain.instance.m_screenTutorialHighlight.IsVisible()){
						ManagerUIMain.instance.m_screenTutorialHighlight.SetVisible(false);}
					// Return to main menu and try to reconnect:
					ManagerUIMain.instance.m_screenBarTopCurrency.SetVisible(false);
					ManagerUIMain.instance.m_screenBarTopCurrencyBG.SetVisible(false);
					ManagerUIMain.instance.m_windowPackOffers.SetVisible(false);
					ManagerUIMain.instance.m_uiState = UIState.MainMenu;
					ManagerUIMain.instance.m_forceLeaveMainMenu = true;
					ManagerUIMain.instance.SetupTryConnection(true);
				});
			}, 
			(string errorCode) =>
			{
				Console.Log("ERROR BUY OFFER "+packOfferId+": " + errorCode);								
				//Stop loading overlay animation:
				ManagerUIMain.instance.HideLoadingOverlay ();
				// Purchase errors split three ways: E00 shows a connection dialog, E10 a
				// not-enough-currency dialog, and anything else retries the connection.
				if (errorCode.Contains("E00"))
				{
					// NO CONNECTION ERROR CODES:
					ManagerUIMain.instance.ShowDialogGeneric(DialogType.Information, string.Empty, Localization.Get("ErrorDialog_Connection_Msg") + g_Misc.GetLastErrorMsg(), null);
				}
				else if (errorCode.Contains("E10"))
				{
					// NO MONEY ERROR CODES:
					string text = packOfferId=="S1"? Localization.Get ("General_NotEnoughSeeds"):Localization.Get ("General_NotEnoughTokens"); 	
					text += "!";
					// For S1 the message names seeds, otherwise tokens; the callback ignores
					// option and enters GetTokens for every offer except S1.
					ManagerUIMain.instance.ShowDialogGeneric(DialogType.Information, text, text, (bool option) => { 
						//YES option => POPUP TOKENS:
						if(packOfferId!="S1") 
						{
							ManagerUIMain.instance.EnterState(UIState.GetTokens); 
						}
					});
				}
				else
				{
					//Give it another try:					
					ManagerUIMain.instance.SetupTryConnection(true);
				}				
			});
	}	
	
	/// <summary>
	/// Opens one pack of packType and animates it in slot packNum. The anim window is shown first,
	/// which resets and activates each of its packs before SetupAnimPacks picks one.
	/// </summary>
	public void SetupOpenPack(string packType, int packNum, PlayerProfileError callbackError)
	{
		//Open pack:

		ManagerNetwork.instance
			.OpenPlayerPack(packType, 
			                (Deck newCards, Deck playerDeck, Packs playerPacks, Sticker[] newStickers, Sticker[] playerStickers) =>
			{
				//Setup next pack:
				m_animPacks.SetVisible(true);			
				SetupAnimPacks(packNum, newCards, newStickers);
				ManagerUIMain.instance.HideLoadingOverlay();
			}, 
			(string errorCode) =>
			{
				Console.Log("ERROR OPEN PACK "+packType+": " + errorCode);
				callbackError(errorCode);
				//Stop loading overlay animation:
				ManagerUIMain.instance.HideLoadingOverlay ();
			});	
	}

	public override void ButtonCloseClick()
	{	
		// Play SFX:
		ManagerSounds.Play("Button close");
		
		m_animPacks.SetVisible(false);
		// In the tutorial Packs step the base close is skipped; the tutorial stack is removed and
		// the step moves on to Profile.
		if (ManagerTutorial.instance.IsTutorialOn() && ManagerTutorial.instance.GetCurMenuStep() == TutorialMenuStep.Packs)
		{
			ManagerUIMain.instance.RemoveTutorialStack();
			ManagerTutorial.instance.SetTutorialMenuStep(TutorialMenuStep.Profile);
		}
		else
		{
			base.ButtonCloseClick();
		}
	}		
}
