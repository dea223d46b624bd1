using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UI state machine of the menus and the match: it holds every screen, shows the screens of the
/// current UIState and hides the others, keeps a stack of states for the back button, and runs the
/// Setup* helpers that prepare a screen with the caller's data before it is shown.
/// Root states (MainMenu, MainMenuTutorial, InGame, PointsCounter) clear the stack; popup states
/// are drawn over the nearest full state below them on the stack.
/// </summary>
public class ManagerUIMain : MonoBehaviour
{
	/// <summary>
	/// Steps of the after-match sequence, run one by one by SetupGameOver.
	/// </summary>
	private enum GameOverStep { None, Results, BossEvent, Unlocks, GameOver, LevelUp, Done }

	/// <summary>
	/// A generic dialog asked for while another one is still open; shown once that one closes.
	/// </summary>
	private class DialogRequest
	{
		public DialogType m_type;
		public string m_title;
		public string m_desc;
		public DialogGeneric.OnButtonClicked m_callback;
		public bool m_invertColorButtons;
	}

	public static ManagerUIMain instance = null;

	[Header("Bars:", order = 1)]
	public ScreenBarTopCurrency m_screenBarTopCurrency;
	public ScreenBarTopCurrencyBG m_screenBarTopCurrencyBG;
	public ScreenBarBottom m_screenBarBottom;
	public ScreenBarBottomConfirm m_screenBarBottomConfirm;
	public ScreenBarBottomClosePower m_screenBarBottomClosePower;

	[Header("Main menu:", order = 2)]
	public ScreenBackground m_screenBackground;
	public ScreenStartLevelSelector m_windowLevelSelector;
	public ScreenStartLevelFeedback m_windowLevelFeedback;
	public UIControlLevelSelector m_windowLevelSelect;
	public ScreenStartEventSelector m_screenStartEventSelector;
	public ScreenStartPVP m_screenStartPvp;
	public ScreenStartPlayer m_screenStartPlayer;
	public ScreenStartSeeds m_screenStartSeedsLeft;
	public ScreenStartSeeds m_screenStartSeedsRight;
	public ScreenStartButtonShop m_screenStartButtonShop;
	public ScreenStartButtonCollections m_screenStartButtonCollections;
	public ScreenStartButtons m_screenStartButtons;
	public ScreenStartTemp m_screenStartTemp;

	[Header("Windows:", order = 3)]
	public ScreenCardPicker m_windowCardPicker;
	public ScreenCardSelector m_windowCardSelector;
	public WindowSettings m_windowSettings;
	public WindowHowToPlay m_windowHowToPlay;
	public WindowHelpAndSupport m_windowHelpAndSupport;
	public ScreenCredits m_screenCredits;
	public ScreenPlayerProfile m_screenPlayerProfile;
	public ScreenPVP m_screenPVP;
	public ScreenEvents m_screenEvents;
	public ScreenCollections m_screenCollections;
	public ScreenChestOpen m_screenChestOpen;
	public ScreenSeedsPlant m_screenSeedPlant;
	public ScreenSeedsReward m_screenSeedsReward;
	public WindowTokenOffers m_windowTokenOffers;
	public WindowPackOffers m_windowPackOffers;
	public WindowOpenPacks m_windowOpenPacks;
	public WindowOpenPacksDebug m_windowOpenPacksDebug;
	public WindowFirstPurchaseOffer m_windowFirstPurchaseOffer;
	public WindowAskForReview m_windowAskForReview;

	[Header("Match:", order = 4)]
	public ManagerInGameHUD m_managerHUD;
	public ScreenVersus m_screenVersus;
	public ScreenIntroCupTutorial m_screenIntroCupTutorial;
	public ScreenIntroOnlineTutorial m_screenIntroOnlineTutorial;
	public ScreenEndGame m_screenEndGame;
	public ScreenEndBossEvent m_screenEndBossEvent;
	public ScreenUnlockGeneral m_screenUnlockGeneral;
	public ScreenGameOver m_screenGameOver;
	public ScreenLevelUp m_screenLevelUp;
	public ScreenDefeatTutorial m_screenDefeatTutorial;
	/// <summary>
	/// Seconds the versus screen stays up once both players are known, when the caller gives no time.
	/// </summary>
	public float m_versusTime = 4f;

	[Header("Dialogs and tutorial:", order = 5)]
	public DialogGeneric m_dialogConfirm;
	public DialogAddFriend m_dialogAddFriend;
	public DialogPvP m_dialogPvP;
	public UILoadingOverlay m_loadingOverlay;
	public ScreenTutorialBox m_screenTutorialBox;
	public ScreenTutorialHighlight m_screenTutorialHighlight;
	public ParticleSystem m_confetiParticle;

	[Header("Prefabs:", order = 6)]
	public Transform m_powerCardPrefab;
	public Transform m_portraitRoundPrefab;
	public Transform m_coatTraningPrefab;
	public Transform m_coatRegularPrefab;
	public Transform m_coatQualifyPrefab;
	public Transform m_coatChampionshipPrefab;
	public Transform m_coatRankedPrefab;
	public Material m_itemCollectionDisableMat;

	[HideInInspector]
	public UIState m_uiState = UIState.Null;
	/// <summary>
	/// The state GetPacks was opened from; the pack opening returns there.
	/// </summary>
	[HideInInspector]
	public UIState m_getPacksCalledState = UIState.MainMenu;
	/// <summary>
	/// Set by a caller that changed m_uiState by hand; the next try-connection goes back to the menu
	/// even when the state already reads MainMenu.
	/// </summary>
	[HideInInspector]
	public bool m_forceLeaveMainMenu = false;
	/// <summary>
	/// Results of the last match, read by the after-match screens.
	/// </summary>
	[NonSerialized]
	public EndOfMatchResults m_lastMatchResults = new EndOfMatchResults();

	private List<UIState> m_stateStack = new List<UIState>();
	private List<ScreenBase> m_managedScreens = new List<ScreenBase>();
	private Queue<DialogRequest> m_dialogQueue = new Queue<DialogRequest>();
	private GameOverStep m_gameOverStep = GameOverStep.None;
	private ScreenBase m_resultScreen;
	private bool m_forfeit;
	private bool m_hudStarted;
	private bool m_introActive;
	private UnlockableStage m_introStage;
	private float m_introTimer = -1f;
	private UIState m_pvpExitState = UIState.MainMenu;
	private bool m_backPending;
	private UIState m_backState;
	private int m_selectedWorld = 1;
	/// <summary>
	/// The first-purchase offer is shown once a run, on the menu.
	/// </summary>
	private bool m_firstPurchaseOfferShown;

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		// The HUD only runs during a match; its Update needs the players of a started match.
		if (!m_hudStarted)
		{
			m_managerHUD.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The menu's screens read the player's data: until it has arrived the loading overlay shows instead.
	/// </summary>
	private void EnterMenuOnceLoaded()
	{
		if (!ManagerNetwork.m_isPlayerDataLoaded)
		{
			SetupLoadingOverlay(LoadingMessageType.Loading);
			return;
		}
		HideLoadingOverlay();
		EnterState(GetMenuState());
	}

	/// <summary>
	/// Collects the screens that the states show and hide, on the first state change.
	/// </summary>
	private void CollectScreens()
	{
		ScreenBase[] screens = {
			m_screenBarTopCurrency, m_screenBarTopCurrencyBG, m_screenBarBottom, m_screenBarBottomConfirm, m_screenBarBottomClosePower,
			m_screenBackground, m_windowLevelSelector, m_screenStartEventSelector, m_screenStartPvp, m_screenStartPlayer,
			m_screenStartSeedsLeft, m_screenStartSeedsRight, m_screenStartButtonShop, m_screenStartButtonCollections,
			m_screenStartButtons, m_screenStartTemp, m_windowCardPicker, m_windowCardSelector, m_windowSettings,
			m_windowHowToPlay, m_windowHelpAndSupport, m_screenCredits, m_screenPlayerProfile, m_screenPVP, m_screenEvents,
			m_screenCollections, m_screenChestOpen, m_screenSeedPlant, m_screenSeedsReward, m_windowTokenOffers,
			m_windowPackOffers, m_windowOpenPacks, m_windowOpenPacksDebug, m_windowFirstPurchaseOffer, m_windowAskForReview, m_screenVersus,
			m_screenIntroCupTutorial, m_screenIntroOnlineTutorial, m_screenEndGame, m_screenEndBossEvent,
			m_screenUnlockGeneral, m_screenGameOver, m_screenLevelUp, m_screenDefeatTutorial, m_dialogPvP };
		foreach (ScreenBase screen in screens)
		{
			if (screen != null && !m_managedScreens.Contains(screen))
			{
				m_managedScreens.Add(screen);
			}
		}
	}

	private void Update()
	{
		if (m_stateStack.Count == 0)
		{
			EnterMenuOnceLoaded();
		}
		UpdateBackKey();

		// While the server's first-purchase offer runs, the full menu shows it once, when nothing else is open.
		if (!m_firstPurchaseOfferShown && m_uiState == UIState.MainMenu && ManagerNetwork.m_isPlayerDataLoaded && ScreenBase.m_modalDialogActiveCounter == 0
			&& !m_loadingOverlay.IsVisible() && PlayerProfile.gameData.FindOffer("FIRSTBUY", 1) != null)
		{
			m_firstPurchaseOfferShown = true;
			EnterState(UIState.FirstPurchaseOffer);
		}
		// From the server's gameVars.askForReviewLevel on, the full menu asks for a review when the plugin says it is time.
		int reviewLevel;
		if (m_uiState == UIState.MainMenu && ManagerNetwork.m_isPlayerDataLoaded && ScreenBase.m_modalDialogActiveCounter == 0 && !m_loadingOverlay.IsVisible()
			&& int.TryParse(PlayerProfile.gameData.gameVars.askForReviewLevel, out reviewLevel) && PlayerProfile.gameData.info.level >= reviewLevel && AskForReview.ShouldAsk())
		{
			EnterState(UIState.AskForReview);
		}

		// A dialog asked for while another was open comes up once that one has closed.
		if (m_dialogQueue.Count > 0 && !m_dialogConfirm.IsVisible())
		{
			DialogRequest request = m_dialogQueue.Dequeue();
			ShowDialogGeneric(request.m_type, request.m_title, request.m_desc, request.m_callback, request.m_invertColorButtons);
		}

		if (m_uiState == UIState.InGame)
		{
			if (m_introActive)
			{
				UpdateMatchIntro();
			}
			else if (m_screenBarBottomClosePower.IsVisible() && ManagerGame.instance.m_singlePlayer != null && ManagerGame.instance.m_singlePlayer.m_currPowerAction == null)
			{
				// The armed power was used or dropped: the cancel bar gives way to the normal bar.
				SwapBottomBar(false);
			}
		}
	}

	#region State machine

	public UIState GetCurrUIState()
	{
		return m_uiState;
	}

	/// <summary>
	/// Shows the screens of the state and hides all others. A root state clears the stack, a state
	/// already on the stack cuts it back to itself, any other state is pushed.
	/// </summary>
	public void EnterState(UIState state)
	{
		m_forceLeaveMainMenu = false;
		if (IsRootState(state))
		{
			m_stateStack.Clear();
			m_stateStack.Add(state);
		}
		else
		{
			// Leaving a match or its results for a non-root state starts again from the menu.
			if (m_stateStack.Count == 0 || !IsMenuState(m_stateStack[0]))
			{
				m_stateStack.Clear();
				m_stateStack.Add(GetMenuState());
			}
			int index = m_stateStack.IndexOf(state);
			if (index >= 0)
			{
				m_stateStack.RemoveRange(index + 1, m_stateStack.Count - index - 1);
			}
			else
			{
				m_stateStack.Add(state);
			}
		}
		ApplyState(state);
	}

	/// <summary>
	/// Goes back to the state below the current one; at the bottom of the stack the root state is
	/// shown again (closing any screen opened over it), or the menu if the root is not a menu.
	/// </summary>
	public void PopUIStateStack()
	{
		if (m_stateStack.Count > 1)
		{
			m_stateStack.RemoveAt(m_stateStack.Count - 1);
			ApplyState(m_stateStack[m_stateStack.Count - 1]);
		}
		else if (m_stateStack.Count == 1 && m_uiState == m_stateStack[0] && !m_introActive && m_uiState != UIState.InGame)
		{
			ApplyState(m_stateStack[0]);
		}
		else
		{
			EnterState(GetMenuState());
		}
	}

	/// <summary>
	/// Drops the states the tutorial stacked over the menu (shop, pack opening) and shows the menu.
	/// </summary>
	public void RemoveTutorialStack()
	{
		UIState root = (m_stateStack.Count > 0 && IsMenuState(m_stateStack[0])) ? m_stateStack[0] : GetMenuState();
		m_getPacksCalledState = root;
		EnterState(root);
	}

	private void ApplyState(UIState state)
	{
		UIState prevState = m_uiState;
		m_uiState = state;

		if (state != UIState.PointsCounter)
		{
			m_gameOverStep = GameOverStep.None;
			m_resultScreen = null;
		}

		bool keepMatchBars = state == UIState.InGame && m_hudStarted && !m_introActive;
		// The versus's waiting overlay is left with the versus, whichever way the intro ends.
		if (m_introActive && m_screenVersus.m_versusOverlay.IsVisible())
		{
			m_screenVersus.m_versusOverlay.SetVisible(false);
		}
		m_introActive = false;
		m_introStage = null;
		if (state == UIState.InGame)
		{
			if (!m_hudStarted)
			{
				StartMatchHUD();
			}
		}
		else if (m_hudStarted)
		{
			StopMatchHUD();
		}

		switch (state)
		{
			case UIState.MainMenu:
			case UIState.MainMenuTutorial:
				m_screenStartButtonShop.UpdatePosition(state == UIState.MainMenuTutorial);
				break;
			case UIState.CardPicker:
				m_windowCardSelector.SetupWindow(ScreenCardSelector.m_selectedElemental, SelectorType.MainMenu);
				break;
			case UIState.Settings:
				m_windowSettings.SetupSettings();
				break;
			case UIState.GetTokens:
				m_windowTokenOffers.SetupTokenOffers();
				break;
			case UIState.GetPacks:
				if (prevState != UIState.GetPacks && prevState != UIState.OpenPacks && prevState != UIState.GetTokens)
				{
					m_getPacksCalledState = prevState;
				}
				break;
			case UIState.FirstPurchaseOffer:
				m_windowFirstPurchaseOffer.SetupOffer();
				break;
			case UIState.HelpAndSupport:
				FillHelpAndSupport();
				break;
		}
		m_screenBarTopCurrency.SetupBarTop(state == UIState.PointsCounter);

		ScreenBase top;
		List<ScreenBase> screens = GetStateScreens(state, out top);
		ApplyScreens(screens, top, keepMatchBars);
	}

	/// <summary>
	/// The screens a state shows: the full-screen set, and the window drawn on top of it (a popup
	/// state's window, the current result screen, the versus screen).
	/// </summary>
	private List<ScreenBase> GetStateScreens(UIState state, out ScreenBase top)
	{
		top = null;
		List<ScreenBase> screens = new List<ScreenBase>();
		switch (state)
		{
			case UIState.MainMenu:
			case UIState.MainMenuTutorial:
				screens.AddRange(new ScreenBase[] { m_screenBackground, m_windowLevelSelector, m_screenStartEventSelector,
					m_screenStartPvp, m_screenStartPlayer, m_screenStartSeedsLeft, m_screenStartSeedsRight,
					m_screenStartButtonShop, m_screenStartButtonCollections, m_screenStartButtons,
					m_screenBarTopCurrency, m_screenBarTopCurrencyBG, m_screenBarBottom });
				// The temporary shortcut buttons are a developer aid.
				if (Debug.isDebugBuild)
				{
					screens.Add(m_screenStartTemp);
				}
				break;
			case UIState.CardPicker:
				screens.AddRange(new ScreenBase[] { m_screenBackground, m_windowCardPicker, m_windowCardSelector,
					m_screenBarBottomConfirm, m_screenBarTopCurrency, m_screenBarTopCurrencyBG });
				break;
			case UIState.PVPList:
				screens.AddRange(new ScreenBase[] { m_screenBackground, m_screenPVP, m_screenBarTopCurrency, m_screenBarTopCurrencyBG });
				break;
			case UIState.InGame:
				if (m_introActive)
				{
					top = m_screenVersus;
				}
				else
				{
					screens.Add(m_screenBarBottom);
				}
				break;
			case UIState.PointsCounter:
				screens.Add(m_screenBarTopCurrency);
				screens.Add(m_screenBarTopCurrencyBG);
				top = m_resultScreen;
				break;
			default:
				// A popup keeps the full screen of the nearest non-popup state below it.
				UIState baseState = GetMenuState();
				for (int i = m_stateStack.Count - 1; i >= 0; i--)
				{
					if (!IsPopupState(m_stateStack[i]))
					{
						baseState = m_stateStack[i];
						break;
					}
				}
				ScreenBase baseTop;
				screens = GetStateScreens(baseState, out baseTop);
				if (baseTop != null)
				{
					screens.Add(baseTop);
				}
				top = GetPopupWindow(state);
				break;
		}
		return screens;
	}

	private ScreenBase GetPopupWindow(UIState state)
	{
		switch (state)
		{
			case UIState.Settings: return m_windowSettings;
			case UIState.GetTokens: return m_windowTokenOffers;
			case UIState.GetPacks: return m_windowPackOffers;
			case UIState.OpenPacks: return m_windowOpenPacks;
			case UIState.OpenPacksDebug: return m_windowOpenPacksDebug;
			case UIState.FirstPurchaseOffer: return m_windowFirstPurchaseOffer;
			case UIState.AskForReview: return m_windowAskForReview;
			case UIState.Credits: return m_screenCredits;
			case UIState.HowToPlay: return m_windowHowToPlay;
			case UIState.HelpAndSupport: return m_windowHelpAndSupport;
			case UIState.SeedsPlant: return m_screenSeedPlant;
			case UIState.PlayerProfile: return m_screenPlayerProfile;
			case UIState.EventList: return m_screenEvents;
		}
		return null;
	}

	private static bool IsRootState(UIState state)
	{
		return state == UIState.MainMenu || state == UIState.MainMenuTutorial || state == UIState.InGame || state == UIState.PointsCounter;
	}

	private static bool IsMenuState(UIState state)
	{
		return state == UIState.MainMenu || state == UIState.MainMenuTutorial;
	}

	/// <summary>
	/// Popup states draw their window over another state's screens instead of replacing them.
	/// </summary>
	private static bool IsPopupState(UIState state)
	{
		return !IsRootState(state) && state != UIState.CardPicker && state != UIState.PVPList;
	}

	/// <summary>
	/// The menu to go back to: the reduced tutorial menu while the tutorial shows only the training
	/// coat, the full menu otherwise.
	/// </summary>
	private UIState GetMenuState()
	{
		ManagerTutorial tutorial = ManagerTutorial.instance;
		return (tutorial != null && tutorial.IsTutorialOn() && tutorial.ShowOnlyTrainingCoat()) ? UIState.MainMenuTutorial : UIState.MainMenu;
	}

	/// <summary>
	/// Shows the given screens (top one above the others) and hides every other managed screen.
	/// Screens are only shown or hidden when their state differs, so the windows' show counters stay
	/// at 0 or 1. Dialogs, the loading overlay, the tutorial layers and the level feedback manage
	/// themselves and are never touched here.
	/// </summary>
	private void ApplyScreens(List<ScreenBase> screens, ScreenBase top, bool keepMatchBars)
	{
		if (m_managedScreens.Count == 0)
		{
			CollectScreens();
		}
		foreach (ScreenBase screen in m_managedScreens)
		{
			bool wanted = screen == top || screens.Contains(screen);
			if (wanted)
			{
				if (!screen.IsVisible())
				{
					screen.SetVisible(true, false, screen == top);
				}
			}
			else if (screen.IsVisible())
			{
				if (keepMatchBars && (screen == m_windowCardSelector || screen == m_screenBarBottomClosePower))
				{
					continue;
				}
				screen.SetVisible(false);
			}
		}
	}

	/// <summary>
	/// Shows a screen that has no state of its own over the current state's screens, or over the
	/// menu frame (background and bars) when it covers the whole menu.
	/// </summary>
	private void ShowOverState(ScreenBase screen, bool keepStateScreens)
	{
		ScreenBase top;
		List<ScreenBase> screens;
		if (keepStateScreens)
		{
			screens = GetStateScreens(m_uiState, out top);
			if (top != null)
			{
				screens.Add(top);
			}
		}
		else
		{
			screens = new List<ScreenBase> { m_screenBackground, m_screenBarTopCurrency, m_screenBarTopCurrencyBG, m_screenBarBottom };
		}
		ApplyScreens(screens, screen, false);
	}

	/// <summary>
	/// The back key closes the screen of the states whose screens have no back handling of their
	/// own. It is acted on one frame later and only if nothing else reacted to the same key press
	/// (a dialog, or a screen closing itself), so one press never closes two layers.
	/// </summary>
	private void UpdateBackKey()
	{
		if (m_backPending)
		{
			m_backPending = false;
			if (m_uiState == m_backState)
			{
				ScreenBase screen = (m_uiState == UIState.PVPList) ? m_screenPVP : GetPopupWindow(m_uiState);
				if (screen != null && screen.IsVisible())
				{
					screen.ButtonCloseClick();
				}
			}
		}

		if (Input.GetKeyDown(KeyCode.Escape) && ScreenBase.m_modalDialogActiveCounter == 0 && !m_loadingOverlay.IsVisible() && !m_dialogPvP.IsVisible())
		{
			bool pvpOwnKey = Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer;
			switch (m_uiState)
			{
				case UIState.OpenPacksDebug:
				case UIState.EventList:
				case UIState.SeedsPlant:
				case UIState.HowToPlay:
				case UIState.HelpAndSupport:
				case UIState.FirstPurchaseOffer:
					m_backPending = true;
					break;
				case UIState.PVPList:
					// ScreenPVP handles the key itself on desktop players.
					m_backPending = !pvpOwnKey;
					break;
			}
			m_backState = m_uiState;
		}
	}

	/// <summary>
	/// Builds the help entries from the window's localisation tags, titles and descriptions paired
	/// by index.
	/// </summary>
	private void FillHelpAndSupport()
	{
		WindowHelpAndSupport window = m_windowHelpAndSupport;
		foreach (UIHelpAndSupportItem old in window.m_table.GetComponentsInChildren<UIHelpAndSupportItem>(true))
		{
			NGUITools.SetActive(old.gameObject, false);
			Destroy(old.gameObject);
		}
		int count = Mathf.Min(window.m_localizeTagsTitles.Length, window.m_localizeTagsDescriptions.Length);
		for (int i = 0; i < count; i++)
		{
			UIHelpAndSupportItem item = NGUITools.AddChild(window.m_table.gameObject, window.m_prefab.gameObject).GetComponent<UIHelpAndSupportItem>();
			item.name = i.ToString("D4") + "_help";
			item.m_title = Localization.Get(window.m_localizeTagsTitles[i]);
			item.m_description = Localization.Get(window.m_localizeTagsDescriptions[i]);
			item.m_parentTable = window.m_table;
			item.m_isOpen = false;
			item.ApplyChanges();
		}
		window.m_table.repositionNow = true;
		if (window.m_tableRefresher != null)
		{
			window.m_tableRefresher.m_reposition = true;
		}
	}

	#endregion

	#region Match

	/// <summary>
	/// Starts the match HUD for the current game mode and plays the world's camera intro; the HUD
	/// bar comes up when the intro timer of the HUD runs out.
	/// </summary>
	private void StartMatchHUD()
	{
		m_hudStarted = true;
		if (ManagerGame.instance.m_gameMode == GameMode.Singleplayer)
		{
			m_managerHUD.StartHUDSinglePlayer();
		}
		else
		{
			m_managerHUD.StartHUDMultiplayer();
		}
		UnlockableStage stage = ManagerGame.instance.m_stageSelected;
		m_managerHUD.SetupIntroGameScene((stage != null && stage.m_world > 0) ? stage.m_world : m_selectedWorld);
	}

	private void StopMatchHUD()
	{
		m_hudStarted = false;
		m_managerHUD.SetShowHUDTimer(-1f);
		if (m_managerHUD.m_ingameHUDBar.IsVisible())
		{
			m_managerHUD.m_ingameHUDBar.SetVisible(false);
		}
		if (m_managerHUD.m_gameHUDTitlePlume.IsVisible())
		{
			m_managerHUD.m_gameHUDTitlePlume.HideWindow();
		}
		if (m_managerHUD.m_dialogChat.IsVisible())
		{
			m_managerHUD.m_dialogChat.CloseChat();
		}
	}

	/// <summary>
	/// Shows the versus screen for the stage about to be played. The UI is in InGame from here
	/// (so the card picker and its confirm logic are left), but the HUD starts only when the versus
	/// ends: a training stage leaves after its time, other stages once the opponent is known and
	/// the versus has played.
	/// </summary>
	public void SetupIntroMatch(UnlockableStage stage, UICoatBase coat = null, float timeToExit = -1f)
	{
		if (stage == null)
		{
			Console.LogError("SetupIntroMatch: STAGE IS NULL!");
			return;
		}
		m_stateStack.Clear();
		m_stateStack.Add(UIState.InGame);
		if (m_hudStarted)
		{
			StopMatchHUD();
		}
		m_uiState = UIState.InGame;
		m_gameOverStep = GameOverStep.None;
		m_introActive = true;
		m_introStage = stage;
		m_introTimer = -1f;

		m_screenVersus.SetupVersus(stage, coat, timeToExit >= 0f ? timeToExit : m_versusTime);
		ApplyScreens(new List<ScreenBase>(), m_screenVersus, false);
		HideLoadingOverlay();
	}

	private void UpdateMatchIntro()
	{
		// Training stages leave the versus on the screen's own timer.
		if (m_introStage == null || m_introStage.IsTrainingStage())
		{
			return;
		}
		if (m_introTimer < 0f)
		{
			if (ManagerNetwork.instance.m_player != null && ManagerNetwork.instance.m_player.m_playerNetworkStatus != null)
			{
				m_introTimer = m_versusTime;
			}
		}
		else
		{
			m_introTimer -= Time.deltaTime;
			if (m_introTimer < 0f)
			{
				EnterState(UIState.InGame);
			}
		}
	}

	/// <summary>
	/// Remembers the level picked in the level tools, seeds the board generator with the given seed
	/// and loads that level's world scene.
	/// </summary>
	public void SetSelectedLevel(int world, int level, int seed)
	{
		m_selectedWorld = world;
		ControlTarget.SetRandomSeed(seed);
		if (ManagerScenes.instance != null)
		{
			ManagerScenes.instance.LoadGameLevel(world, level, ok =>
			{
				if (!ok)
				{
					Console.LogError("SetSelectedLevel: level W" + world + " L" + level + " could not be loaded!");
				}
			});
		}
		else
		{
			Console.LogError("SetSelectedLevel: no ManagerScenes!");
		}
	}

	/// <summary>
	/// Opens the card selector for the element; when it is already open it is refilled if asked
	/// (another element picked), otherwise closed. Returns whether the selector is open after the
	/// call. In a match the bottom bar's cards button turns into the close button.
	/// </summary>
	public bool ShowCardSelector(Elemental elem, bool refresh, SelectorType type)
	{
		if (m_windowCardSelector.IsVisible())
		{
			if (!refresh)
			{
				HideCardSelector(false);
				return false;
			}
			m_windowCardSelector.SetupWindow(elem, type);
			m_windowCardSelector.FillCardsList();
			return true;
		}
		m_windowCardSelector.SetupWindow(elem, type);
		m_windowCardSelector.SetVisible(true, false, true);
		if (m_uiState == UIState.InGame)
		{
			SwapBottomBar(false);
			m_screenBarBottom.UpdateButtonSprite(elem, true);
		}
		return true;
	}

	/// <summary>
	/// Closes the card selector. In a match, a power just armed from it swaps the bottom bar for the
	/// bar that cancels the power; otherwise the normal bottom bar is shown.
	/// </summary>
	public void HideCardSelector(bool powerArmed)
	{
		if (m_windowCardSelector.IsVisible())
		{
			m_windowCardSelector.SetVisible(false);
		}
		if (m_uiState == UIState.InGame && !m_introActive)
		{
			m_screenBarBottom.ResetButtonSprite();
			SwapBottomBar(powerArmed);
		}
	}

	private void SwapBottomBar(bool closePower)
	{
		ScreenBase show = closePower ? (ScreenBase)m_screenBarBottomClosePower : m_screenBarBottom;
		ScreenBase hide = closePower ? (ScreenBase)m_screenBarBottom : m_screenBarBottomClosePower;
		if (hide.IsVisible())
		{
			hide.SetVisible(false);
		}
		if (!show.IsVisible())
		{
			show.SetVisible(true);
		}
	}

	/// <summary>
	/// The computer opponent's chat message: its balloon and voice line, when chat is on.
	/// </summary>
	public void OpponentChatMessageReceived(int msg)
	{
		if (m_uiState != UIState.InGame || !PlayerProfile.gameData.config.IsChatOn())
		{
			return;
		}
		ChatMessage message = (ChatMessage)msg;
		m_managerHUD.m_dialogChat.m_playerBalloon[1].SetupBalloon(Localization.Get("Chat_" + message));
		ManagerSounds.Play("chat " + message.ToString().ToLower(), 0.25f, 1f, 0.5f, 1f, -1);
	}

	/// <summary>
	/// The player gave up: the match counts as a loss with no stars (the end screen reads missing
	/// stars as a forfeit) and the after-match sequence starts (once the server has the forfeit's
	/// report, with its results: ManagerGame.ForfeitMatch).
	/// </summary>
	public void ButtonForfeit()
	{
		if (m_uiState != UIState.InGame)
		{
			return;
		}
		HideCardSelector(false);
		EndOfMatchResults results = new EndOfMatchResults();
		results.Set(ManagerGame.instance.m_stageSelected, new Rewards(0), new string[0], 0, 0, null,
			new int[Enum.GetValues(typeof(GameColor)).Length], false, false, false, false);
		m_lastMatchResults = results;
		m_forfeit = true;
		if (!ManagerGame.instance.ReportsForfeit())
		{
			SetupGameOver();
		}
	}

	/// <summary>
	/// The after-match sequence on m_lastMatchResults: each call shows the next screen that has
	/// something to show (results or tutorial defeat, boss cut-scene, unlocks, cup/qualifier
	/// result, level up) and, when none is left, goes back to the menu, where the level selector
	/// plays the coat feedback.
	/// </summary>
	public void SetupGameOver()
	{
		if (m_uiState != UIState.PointsCounter)
		{
			EnterState(UIState.PointsCounter);
		}
		EndOfMatchResults results = m_lastMatchResults;
		while (true)
		{
			m_gameOverStep++;
			ScreenBase screen = null;
			switch (m_gameOverStep)
			{
				case GameOverStep.Results:
					if (results != null && ManagerTutorial.instance.IsInTutorialMatch() && !results.m_isWinner && !results.m_opponentHasQuit && (m_forfeit || !results.m_isDraw))
					{
						m_screenDefeatTutorial.SetupDefeatTutorial(results, m_forfeit);
						screen = m_screenDefeatTutorial;
					}
					else if (m_screenEndGame.SetupEndOfGame(results))
					{
						screen = m_screenEndGame;
					}
					break;
				case GameOverStep.BossEvent:
					if (m_screenEndBossEvent.SetupCutsceneEndBoss(results)) screen = m_screenEndBossEvent;
					break;
				case GameOverStep.Unlocks:
					if (m_screenUnlockGeneral.SetupUnlockGeneral(results)) screen = m_screenUnlockGeneral;
					break;
				case GameOverStep.GameOver:
					if (m_screenGameOver.SetupGameOver(results)) screen = m_screenGameOver;
					break;
				case GameOverStep.LevelUp:
					if (PlayerProfile.gameData.info.LevelUpsAvail() > 0)
					{
						m_screenLevelUp.SetupLevelUp(GetMenuState());
						screen = m_screenLevelUp;
					}
					break;
				default:
					m_forfeit = false;
					EnterState(GetMenuState());
					return;
			}
			if (screen != null)
			{
				m_resultScreen = screen;
				ApplyScreens(new List<ScreenBase> { m_screenBarTopCurrency, m_screenBarTopCurrencyBG }, screen, false);
				return;
			}
		}
	}

	/// <summary>
	/// Closes the unlock screen; with showAgain it comes back with the next queued unlock.
	/// </summary>
	public void SetupUnlocksGeneral(bool showAgain)
	{
		if (m_screenUnlockGeneral.IsVisible())
		{
			m_screenUnlockGeneral.SetVisible(false, false, false, showAgain);
		}
		else if (showAgain)
		{
			m_screenUnlockGeneral.SetupUnlockGeneral(m_lastMatchResults);
			m_screenUnlockGeneral.SetVisible(true, false, true);
		}
	}

	public void ToggleConfetiParticle(bool on)
	{
		if (on)
		{
			NGUITools.SetActive(m_confetiParticle.gameObject, true);
			m_confetiParticle.Play();
		}
		else
		{
			m_confetiParticle.Stop();
		}
	}

	#endregion

	#region Setup helpers

	/// <summary>
	/// Opens the card picker: isStage shows Play instead of Confirm, isPVP adds the 30 s countdown;
	/// the callback gets the player's confirm (true) or cancel (false).
	/// </summary>
	public void SetupCardPicker(bool isTutorial, bool isStage, bool isPVP, Action<bool> callback)
	{
		EnterState(UIState.CardPicker);
		m_screenBarBottomConfirm.SetupBarBottomConfirm(op =>
		{
			if (callback != null)
			{
				callback(op);
			}
		}, isStage, isPVP);
		m_windowCardPicker.SetupCardPicker(isTutorial, isPVP);
	}

	public void SetupGetPacks()
	{
		EnterState(UIState.GetPacks);
	}

	/// <summary>
	/// Opens the key chest over the menu frame; the chest flies in from the chest button.
	/// </summary>
	public void SetupOpenChest(bool useTokens)
	{
		m_screenChestOpen.m_usedTokens = useTokens;
		m_screenChestOpen.m_chestFadeInPosition = m_screenBarBottom.m_chestButton.transform.position;
		ShowOverState(m_screenChestOpen, false);
	}

	public void SetupCollections()
	{
		ShowOverState(m_screenCollections, false);
		m_screenCollections.SetupCollections();
	}

	/// <summary>
	/// Shows the harvested seeds over the menu; their plumes fly to the currency bar.
	/// </summary>
	public void SetupCollectSeeds(int count, Elemental type)
	{
		ShowOverState(m_screenSeedsReward, true);
		m_screenSeedsReward.SetupCollectSeeds(count, type);
	}

	public void SetupSeedsPlant(ScreenElementSide side)
	{
		m_screenSeedPlant.SetupSeedsPlant(side);
		EnterState(UIState.SeedsPlant);
	}

	public void SetupEventList(UnlockableStage[] stages)
	{
		EnterState(UIState.EventList);
		m_screenEvents.SetupEventList(stages);
	}

	public void SetupPVP()
	{
		EnterState(UIState.PVPList);
		m_screenPVP.SetupPVP();
	}

	/// <summary>
	/// Shows the challenge dialog, for a challenge sent (isMyFriend) or received. Refused (false)
	/// during a match, the results, the card picker, or while another dialog is open; the caller
	/// tries again later. The dialog returns to the state it was opened from.
	/// </summary>
	public bool SetupPVPRequest(PlayerInfoRankings opponent, bool isMyFriend)
	{
		if (opponent == null || m_uiState == UIState.InGame || m_uiState == UIState.PointsCounter || m_uiState == UIState.CardPicker
			|| m_dialogPvP.IsVisible() || ScreenBase.m_modalDialogActiveCounter > 0)
		{
			return false;
		}
		m_pvpExitState = m_uiState;
		m_dialogPvP.SetupDialogPVP(opponent, isMyFriend, m_uiState);
		m_dialogPvP.SetVisible(true, true, true);
		return true;
	}

	/// <summary>
	/// The challenge fell through (declined, timed out or cancelled by the other player): the
	/// challenge dialog, the card picker or the versus are left for the state the challenge started
	/// from and the message is shown; closing it makes the player available again (ManagerPVP leaves
	/// ABORTED). Returns false, to be asked again, once the match is running.
	/// </summary>
	public bool TimeoutPvpRequest(string msg)
	{
		if ((m_uiState == UIState.InGame && !m_introActive) || m_uiState == UIState.PointsCounter)
		{
			return false;
		}
		if (m_introActive)
		{
			ManagerGame.instance.LeaveMatch(true);
		}
		if (m_introActive || m_uiState == UIState.CardPicker || m_dialogPvP.IsVisible())
		{
			EnterState(m_pvpExitState);
		}
		// The player is available for challenges again once he has read why this one fell through.
		ShowDialogGeneric(DialogType.Information, string.Empty, msg, op => ManagerNetwork.instance.ResumePVP());
		return true;
	}

	public void SetupSettings()
	{
		EnterState(UIState.Settings);
	}

	/// <summary>
	/// Tutorial intro of a cup or ranked coat, over the menu; closing it opens the card picker.
	/// </summary>
	public void SetupIntroCupTutorial(UICoatBase coat)
	{
		m_screenIntroCupTutorial.SetupIntroCupTutorial(coat);
		ShowOverState(m_screenIntroCupTutorial, true);
		HideLoadingOverlay();
	}

	/// <summary>
	/// Tutorial intro of the first online match, over the menu; closing it opens the card picker.
	/// </summary>
	public void SetupIntroOnlineTutorial(UICoatBase coat)
	{
		if (coat == null)
		{
			Console.LogError("SetupIntroOnlineTutorial: COAT IS NULL!");
			return;
		}
		m_screenIntroOnlineTutorial.SetupIntroOnlineTutorial(coat);
		ShowOverState(m_screenIntroOnlineTutorial, true);
	}

	/// <summary>
	/// Plays the coat feedback (wins counted up since the coat was played) over the menu. Returns
	/// false when there is nothing to show.
	/// </summary>
	public bool SetupLevelFeedback(UICoatBase coat, ScreenStartLevelFeedback.CallbackFeedback callback)
	{
		if (coat == null || ScreenStartLevelFeedback.m_coat == null)
		{
			return false;
		}
		if (!m_windowLevelFeedback.SetupLevelFeedback(coat, callback))
		{
			return false;
		}
		if (!m_windowLevelFeedback.IsVisible())
		{
			m_windowLevelFeedback.SetVisible(true, false, true);
		}
		return true;
	}

	public void SetupLoadingOverlay(LoadingMessageType type)
	{
		m_loadingOverlay.SetupLoadingOverlay(type);
		if (!m_loadingOverlay.IsVisible())
		{
			m_loadingOverlay.SetVisible(true, true, true);
		}
	}

	public void HideLoadingOverlay()
	{
		if (m_loadingOverlay.IsVisible())
		{
			m_loadingOverlay.SetVisible(false);
		}
	}

	/// <summary>
	/// A server request failed: the connection error is shown and, with returnToMenu, closing it
	/// leaves for the menu (not during a match), where the next request tries the server again.
	/// </summary>
	public void SetupTryConnection(bool returnToMenu)
	{
		HideLoadingOverlay();
		bool leave = returnToMenu && (m_forceLeaveMainMenu || !IsMenuState(m_uiState));
		ShowDialogGeneric(DialogType.Information, string.Empty, Localization.Get("ErrorDialog_Connection_Msg") + g_Misc.GetLastErrorMsg(), op =>
		{
			if (leave && (m_uiState != UIState.InGame || m_introActive))
			{
				EnterState(GetMenuState());
			}
		});
	}

	/// <summary>
	/// Shows the generic dialog; if one is already open, this one follows when it closes.
	/// </summary>
	public void ShowDialogGeneric(DialogType type, string title, string desc, DialogGeneric.OnButtonClicked callback = null, bool invertColorButtons = false)
	{
		if (m_dialogConfirm.IsVisible())
		{
			m_dialogQueue.Enqueue(new DialogRequest { m_type = type, m_title = title, m_desc = desc, m_callback = callback, m_invertColorButtons = invertColorButtons });
			return;
		}
		m_dialogConfirm.SetupDialogGeneric(type, title, desc, callback, invertColorButtons);
		m_dialogConfirm.SetVisible(true, true, true);
	}

	public void ShowDialogAddFriend(ButtonAddFriend callback)
	{
		m_dialogAddFriend.SetupDialogAddFriend(callback);
		if (!m_dialogAddFriend.IsVisible())
		{
			m_dialogAddFriend.SetVisible(true, true, true);
		}
	}

	/// <summary>
	/// The coat prefab of a stage type for the carousel and the unlock/result screens; null for the
	/// types with their own menu widget (events, PvP).
	/// </summary>
	public GameObject GetCoatPrefab(StageType type)
	{
		switch (type)
		{
			case StageType.Regular:
			case StageType.Challenge:
				return m_coatRegularPrefab.gameObject;
			case StageType.Qualifiers:
				return m_coatQualifyPrefab.gameObject;
			case StageType.Cup:
			case StageType.NormalTournament:
				return m_coatChampionshipPrefab.gameObject;
			case StageType.Ranked:
				return m_coatRankedPrefab.gameObject;
		}
		return null;
	}

	#endregion
}
