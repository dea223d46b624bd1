/*
 * Runs a match intro window with both players' portraits and an event crest. The stage overload
 * sets up a boss match with a fixed opponent and an exit timer, or turns on testing mode when the
 * stage is null. The coat overload sets up an event match, and Update then fills in the opponent's
 * name and portrait from the network status. Update also refreshes player one's portrait each
 * frame and enters the in-game state when the timer runs out.
 */
using UnityEngine;

public class WindowMatchIntro : ScreenBase
{
    [Header("WindowMatchIntro: main", order=2)]
    public UIGrid m_grid;
    public UILabel m_messageLabel;

    [Header("WindowMatchIntro: portraits", order = 3)]
    public GameObject m_portraitSet;
    public UILabel m_stripeLabel;
    public UIWidget m_stripeWidget;
    public UIColorScheme m_stripeColorScheme;
    public UIPortraitElement m_portraitP1;
    public UIPortraitElement m_portraitP2;
    public UIWidget m_versusWidget;
    public UIColorScheme m_versusColorScheme;

    [Header("WindowMatchIntro: waiting", order=4)]
    public GameObject m_waitingSet;
    public UIWidget m_waitingWidget;

    [Header("WindowMatchIntro: event coat", order=5)]
    public GameObject m_eventCoatSet;
    public Transform m_eventCoatSpawnPoint;
    public UILabel m_eventLabel;
    public UIColorScheme m_eventLabelColorScheme;
    public UILabel m_eventSecondaryLabel;
    public UILabel m_eventDescriptionLabel;
    public UICoat m_eventChampionshipPrefab;
    public UICoat m_eventQualifierPrefab;

    /// <summary>
    /// True after SetupWindow was given a null stage; Update then returns at once.
    /// </summary>
    private bool m_testing = false;
    /// <summary>
    /// Starts true, so Update reads the opponent from the network until the stage overload turns
    /// this off.
    /// </summary>
    private bool m_loadOpponentStuff = true;
    /// <summary>
    /// A negative value means no countdown; only the stage overload sets it.
    /// </summary>
    private float m_exitTimer = -1f;

    public void SetupWindow(UnlockableStage stage, float timeToExit)
    {
        // A null stage leaves every label untouched and only switches testing mode on.
        m_testing = stage == null;

        if (stage == null)
            return;

        m_messageLabel.text = Localization.Get("General_Loading");

        foreach (Transform slot in m_eventCoatSpawnPoint)
        {
            Destroy(slot.gameObject);
        }

        // The boss's round portrait takes the crest spot, named after the stage id.
        GameObject portraitRoundPrefab = ManagerUIMain.instance.m_portraitRoundPrefab.gameObject;
        Transform portraitRound = NGUITools.AddChild(m_eventCoatSpawnPoint.gameObject, portraitRoundPrefab).transform;
        portraitRound.name = stage.m_id;
        portraitRound.localPosition = Vector3.zero;	
        
        UIPortrait portrait = portraitRound.GetComponent<UIPortrait>();
        portrait.SetupPortrait(stage.GetStageBossType());

        m_eventLabel.text = Localization.Get(stage.m_group.m_id);
        m_eventSecondaryLabel.text = string.Empty;
        NGUITools.SetActive(m_eventSecondaryLabel.gameObject, stage.m_type == StageType.Qualifiers);

        m_loadOpponentStuff = false;
        m_portraitP1.m_label.text = stage.IsTrainingStage() ? Localization.Get("Tutorial_PlayerName") : PlayerProfile.gameData.info.gameName;
        m_portraitP2.m_label.text = Localization.Get("Collection_Item_" + stage.GetStageBossLocalizeTag());
        m_portraitP2.m_portrait.mainTexture = UIPortrait.GetBossPortrait(stage.GetStageBossType());

        m_stripeLabel.text = Localization.Get("General_Match");

        m_exitTimer = timeToExit;
    }

    /// <summary>
    /// Shows a copy of the coat with its button and glyph parts hidden. Player two stays "?" with
    /// no portrait until Update finds the opponent.
    /// </summary>
    public void SetupWindow(UICoatBase stage)
	{
		m_messageLabel.text = Localization.Get("MatchIntro_WaitingForOtherPlayer");

        foreach (Transform slot in m_eventCoatSpawnPoint)
        {
            Destroy(slot.gameObject);
        }

		m_loadOpponentStuff = true;

		GameObject eventCoat = NGUITools.AddChild(m_eventCoatSpawnPoint.gameObject, stage.gameObject);
		UICoatBase eventStage = eventCoat.GetComponent<UICoatBase>();
        eventStage.m_stage = stage.m_stage;

        if (eventStage.m_buttonBaseElement != null)
            NGUITools.SetActive(eventStage.m_buttonBaseElement.gameObject, false);
        if (eventStage.m_buttonElement != null)
            NGUITools.SetActive(eventStage.m_buttonElement.gameObject, false);
        if (eventStage.m_glyphBase != null)
            NGUITools.SetActive(eventStage.m_glyphBase.gameObject, false);

        m_eventLabel.text = eventStage.GetGroupName();

        m_eventSecondaryLabel.text = eventStage.m_stage.m_type.ToString();
        NGUITools.SetActive(m_eventSecondaryLabel.gameObject, eventStage.m_stage.m_type == StageType.Qualifiers);

        m_portraitP1.m_label.text = PlayerProfile.gameData.info.gameName;
        m_portraitP2.m_label.text = "?";
        m_portraitP2.m_portrait.mainTexture = null;

        m_stripeLabel.text = Localization.Get("General_Match");
	}
	
	/// <summary>
	/// Uses the same portrait rules as the versus screen: player one comes from GetFbUser or from a
	/// color chosen by gameColor modulo the palette length. Player two comes from the network
	/// status, or from its original texture while no status exists.
	/// </summary>
	void Update()
    {
        if (m_testing)
            return;

        //Opponent pictures & stuff
        if (PlayerProfile.gameData.info.GetFbUser() != null)
        {
            Texture2D pic = PlayerProfile.gameData.info.GetFbUser().GetPictureTex2D();
            if (pic != null)
                m_portraitP1.m_portrait.mainTexture = pic;
        }
        else
            m_portraitP1.m_portrait.mainTexture = GameColors.instance.m_playerBoAndKikkiColors[PlayerProfile.gameData.info.gameColor % GameColors.instance.m_playerBoAndKikkiColors.Length].m_selectorTex;
		
        if (m_loadOpponentStuff)
        {
            m_portraitP2.m_label.text = ManagerNetwork.instance.m_player.m_playerNetworkStatus != null ? ManagerNetwork.instance.m_player.m_playerNetworkStatus.m_opponentName : "?";
        }
        if (m_loadOpponentStuff)
        {
            if (ManagerNetwork.instance.m_player.m_playerNetworkStatus != null)
            {
                if (ManagerNetwork.instance.m_player.m_playerNetworkStatus.GetFbOpponentUser() != null)
                {
                    Texture2D pic = ManagerNetwork.instance.m_player.m_playerNetworkStatus.GetFbOpponentUser().GetPictureTex2D();

                    if (pic != null)
                        m_portraitP2.m_portrait.mainTexture = pic;
                }
                else
                    m_portraitP2.m_portrait.mainTexture = GameColors.instance.m_playerBoAndKikkiColors[ManagerNetwork.instance.m_player.m_playerNetworkStatus.m_opponentColor % GameColors.instance.m_playerBoAndKikkiColors.Length].m_selectorTex;
            }
            else
                m_portraitP2.m_portrait.mainTexture = m_portraitP2.m_originalTex2D;
        }

        // The exit timer fires once, because after dropping below zero it stays negative.
        if (m_exitTimer >= 0)
        {
            m_exitTimer -= Time.deltaTime;
            if (m_exitTimer < 0)
            {
                ManagerUIMain.instance.EnterState(UIState.InGame);
            }
        }
    }

    /// <summary>
    /// Leaves the match before the base close behaviour runs.
    /// </summary>
    public override void ButtonCloseClick()
    {
        ManagerGame.instance.LeaveMatch(true);
        base.ButtonCloseClick();
    }
}
