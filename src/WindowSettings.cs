/*
 * Runs the settings window: the on/off labels are rebuilt from the player's saved config every
 * frame, and each tab button flips a setting or opens another screen. Facebook and Google Play
 * buttons toggle the sign-in state, and since their outcome can arrive later, the per-frame
 * refresh is what brings their labels up to date. Closing goes through the ScreenBase close path
 * from the close button, the blocker widget or the back key, and disabling the window also hides
 * the languages sub-window.
 */
using UnityEngine;
using Firebase.Analytics;

public class WindowSettings : ScreenBase
{
    [Header("WindowSettings:", order = 2)]
    public UISettingsButtonTab m_buttonMusic;
    public UISettingsButtonTab m_buttonSound;
    public UISettingsButtonTab m_buttonChat;
	public UISettingsButtonTab m_buttonHaptic;
	public UISettingsButtonTab m_buttonLanguage;
    public UISettingsButtonTab m_buttonFacebook;
    public UISettingsButtonTab m_buttonHowToPlay;
    public UISettingsButtonTab m_buttonHelpAndSupport;
    public UISettingsButtonTab m_buttonCredits;
	public UISettingsButtonTab m_buttonGooglePlay;
    public UILabel m_playerIdAndVersion;

    //window properties
    public UIWidget m_dialogContainer;

    //other windows
    public ScreenLanguages m_windowLanguages;

	// Use this for initialization
	void Start ()
    {
        // A click on the blocker widget runs the same close path as the close button, close sound
        // included.
        m_uiBlockerWidget.onButtonClick += ButtonCloseClick;
		NGUITools.SetActive (m_buttonHaptic.gameObject, false);
        // The dialog container is reduced by 188 units here, at the same point where the haptic
        // tab is hidden.
        m_dialogContainer.height -= 188;
	}

    void OnDisable ()
    {
        // Hides the languages sub-window whenever settings is disabled, so it is not still showing
        // when settings is next opened.
        if(m_windowLanguages.IsVisible())
        {
            m_windowLanguages.SetVisible(false, false);
        }
    }

    // Update is called once per frame
    void LateUpdate ()
    {
        // The back key is ignored while the languages window or the loading overlay is active, or
        // while any modal dialog is counted as open.
        if (!m_windowLanguages.isActiveAndEnabled && !ManagerUIMain.instance.m_loadingOverlay.isActiveAndEnabled
            && m_modalDialogActiveCounter == 0)
        {
            // On Android the back button arrives as KeyCode.Escape; this check also passes in the
            // Windows editor.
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

    void Update()
    {
        // Rewriting every label each frame makes them follow changes that finish outside the click
        // handlers, such as a Facebook login callback or a Google Play sign-in.
        SetupSettings();
    }

    public void SetupSettings()
    {
        m_playerIdAndVersion.text = "PID:" + PlayerProfile.gameData.login.id + " / VER:1.5 (Android)";
        m_buttonMusic.m_buttonLabel.text = (PlayerProfile.gameData.config.IsMusicOn()) ? (Localization.Get("General_on")) : (Localization.Get("General_off"));
        m_buttonSound.m_buttonLabel.text = (PlayerProfile.gameData.config.IsSoundOn()) ? (Localization.Get("General_on")) : (Localization.Get("General_off"));
        m_buttonChat.m_buttonLabel.text = (PlayerProfile.gameData.config.IsChatOn()) ? (Localization.Get("General_on")) : (Localization.Get("General_off"));
		m_buttonHaptic.m_buttonLabel.text = (PlayerProfile.gameData.config.IsHapticOn()) ? (Localization.Get("General_on")) : (Localization.Get("General_off"));
        // The localization key is built from the config's language name, for example "English"
        // gives "General_Language_English".
        m_buttonLanguage.m_buttonLabel.text = Localization.Get("General_Language_" + PlayerProfile.gameData.config.GetLanguageName());
		m_buttonFacebook.m_buttonLabel.text = ManagerFacebook.IsLoggedIn () ? (Localization.Get ("Settings_Option_Disconnect")) : (Localization.Get ("Settings_Option_Connect"));
		m_buttonGooglePlay.m_buttonLabel.text = PlayerProfile.GPS_IsSignedIn() ? (Localization.Get ("Settings_Option_Disconnect")) : (Localization.Get ("Settings_Option_Connect"));
    }

    public void ButtonMusicClick()
    {
        ManagerSounds.Play("Button click");

        // Each toggle reads the current state, stores its negation and relabels the tab at once
        // instead of waiting for the next Update.
        PlayerProfile.gameData.config.SetMusicState(!PlayerProfile.gameData.config.IsMusicOn());
        m_buttonMusic.m_buttonLabel.text = (PlayerProfile.gameData.config.IsMusicOn()) ? (Localization.Get("General_on")) : (Localization.Get("General_off"));
    }

    public void ButtonSoundClick()
    {
        ManagerSounds.Play("Button click");

        PlayerProfile.gameData.config.SetSoundState(!PlayerProfile.gameData.config.IsSoundOn());
        m_buttonSound.m_buttonLabel.text = (PlayerProfile.gameData.config.IsSoundOn()) ? (Localization.Get("General_on")) : (Localization.Get("General_off"));
    }

    public void ButtonChatClick()
    {
        ManagerSounds.Play("Button click");

        PlayerProfile.gameData.config.SetChatState(!PlayerProfile.gameData.config.IsChatOn());
        m_buttonChat.m_buttonLabel.text = (PlayerProfile.gameData.config.IsChatOn()) ? (Localization.Get("General_on")) : (Localization.Get("General_off"));
    }

	public void ButtonHapticClick()
	{
		ManagerSounds.Play("Button click");

		PlayerProfile.gameData.config.SetHapticState(!PlayerProfile.gameData.config.IsHapticOn());
		m_buttonHaptic.m_buttonLabel.text = (PlayerProfile.gameData.config.IsHapticOn()) ? (Localization.Get("General_on")) : (Localization.Get("General_off"));
	}

    public void ButtonLanguageClick()
    {
        ManagerSounds.Play("Button click");

        m_windowLanguages.SetVisible(true);
    }

    public void ButtonFacebookClick()
    {
        ManagerSounds.Play("Button click");

        // The overlay is shown before branching, so every path must hide it: both login callbacks
        // do, and the logout branch does so directly.
        ManagerUIMain.instance.SetupLoadingOverlay(LoadingMessageType.Loading);

        // Login starts only when neither logged in nor logging in; a press during a login in
        // progress takes the logout branch.
        if (!ManagerFacebook.IsLoggedIn() && !ManagerFacebook.IsLoggingIn())
        {
            ManagerFacebook.LogIn(

                delegate
                {
                    // on succes, nothing is needed
                    ManagerUIMain.instance.HideLoadingOverlay();
                },

                delegate
                {
                    // on connection error
                    ManagerUIMain.instance.ShowDialogGeneric(DialogType.Information, string.Empty, Localization.Get("Facebook_ConnectionError") + g_Misc.GetLastErrorMsg());
                    // The error dialog shows the localized message followed by the last error text
                    // from g_Misc.
                    ManagerUIMain.instance.HideLoadingOverlay();
                }

            );
        }
        else
        {
            // we are logged in, the function makes it log off
            ManagerFacebook.LogOut();

            // clear facebook id from local data
            PlayerProfile.gameData.info.fbId = "";
            // Saves right after clearing fbId so the cleared id persists locally.
            PlayerProfile.SaveGame();

            ManagerUIMain.instance.HideLoadingOverlay();
        }
    }

    public void ButtonHowToPlayClick()
    {
        ManagerSounds.Play("Button click");

        ManagerUIMain.instance.EnterState(UIState.HowToPlay);
    }

    public void ButtonHelpAndSupportClick()
    {
        ManagerSounds.Play("Button click");

        ManagerUIMain.instance.EnterState(UIState.HelpAndSupport);
    }


    public void ButtonCreditsClick()
    {
        ManagerSounds.Play("Button click");

        ManagerUIMain.instance.EnterState(UIState.Credits);
    }

    public void ButtonGooglePlayClick()
    {
        ManagerSounds.Play("Button click");

		// No label is set here; Update's SetupSettings picks up the new sign-in state.
		if(PlayerProfile.GPS_IsSignedIn()) {
		PlayerProfile.GPS_Logout();
		} else {
		PlayerProfile.GPS_Login();
		}
    }

    public override void ButtonCloseClick()
    {
        ManagerSounds.Play("Button close");

        // The close sound plays before the base class closes the window.
        base.ButtonCloseClick();
    }

}
