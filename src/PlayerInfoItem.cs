/*
 * Builds one row of the PvP player list, either for the local player (setup with no arguments) or
 * for another player (setup with a PlayerInfoRankings and a status callback). Setup fills the
 * name, level, win/draw/loss text and portrait, and sets a status index that drives the LED color
 * and the status label. Each frame, LateUpdate polls the profile or the stored player and
 * refreshes only what changed. On another player's row it also enables Play only while both sides
 * are online, and fires onChangeStatus when that player's status index changes.
 */
using UnityEngine;

public class PlayerInfoItem : MonoBehaviour 
{
    public delegate void OnChangeStatus();
    public OnChangeStatus onChangeStatus;

    public UIWidget m_masterContainer;
    public UIWidget m_widget;
    public UILabel m_nameLabel;
    public UILabel m_statusLabel;
    public UILabel m_levelLabel;
    public UILabel m_infoLabel;
    /// <summary>
    /// Indexed by m_color as 0 online, 1 unavailable, 2 offline, in the same order as m_statusTags,
    /// so both arrays need at least three entries.
    /// </summary>
    public Color [] m_colorSet;
    public UISprite m_statusLed;
    public UISprite m_statusLedGlow;
    public int m_colorValue = 2;
    public UIButton m_buttonPlay;
    public UIButton m_buttonGoOnline;
    public UIButton m_buttonGoOffline;
    public UITexture m_portrait;
    public PlayerInfoRankings m_playerInfo;
    public string[] m_statusTags = new string[]{"PlayerVersus_Online", "PlayerVersus_Unavailable", "PlayerVersus_Offline"};
    public string[] m_infoTags = new string[]{ "PlayerVersus_Wins", "PlayerVersus_Draws", "PlayerVersus_Losses"};

    private bool m_isLocalPlayer = true;
    /// <summary>
    /// Stays set while a Facebook portrait is still to be fetched. LateUpdate clears it once the
    /// picture texture is available, so polling stops after the first success.
    /// </summary>
    private bool m_getFBPortrait = false;
    /// <summary>
    /// The last win, draw and loss counts written to m_infoLabel. They are kept so LateUpdate
    /// rebuilds the text only when a count changes.
    /// </summary>
    private int m_pvpVValue = 0;
    private int m_pvpDValue = 0;
    private int m_pvpLValue = 0; 

    // Accessors
    public string m_name
    {
        get{ return m_nameLabel.text; }
        set{ m_nameLabel.text = value; }
    }

    public string m_status 
    {
        get{ return m_statusLabel.text; }
        set{ m_statusLabel.text = value; }
    }

    public string m_level
    {
        get{ return m_levelLabel.text; }
        set{ m_levelLabel.text = value; }
    }

    public string m_info
    {
        get {return m_infoLabel.text;}
        set{ m_infoLabel.text = value; }
    }

    /// <summary>
    /// Setting the index recolors the LED and its glow and swaps the status label in one step. A
    /// value outside the bounds of m_colorSet or m_statusTags throws an IndexOutOfRangeException.
    /// </summary>
    public int m_color
    {
        get { return m_colorValue; }
        set
        {
            m_colorValue = value;
            m_statusLed.color = m_colorSet[value];
            m_statusLedGlow.color = m_colorSet[value];
            // The glow keeps a quarter of the LED's alpha, so LED alpha 1 gives a glow alpha of
            // 0.25.
            m_statusLedGlow.alpha = m_statusLed.alpha * 0.25f;
            m_status = Localization.Get(m_statusTags[value]);
        }
    }
        
    public void SetupPlayerInfoItem()
    {
        // Local mode: with no m_playerInfo, LateUpdate reads PlayerProfile instead.
        m_isLocalPlayer = true;
        m_playerInfo = null;
        m_portrait.mainTexture = GameColors.instance.m_playerBoAndKikkiColors[PlayerProfile.gameData.info.gameColor].m_selectorTex;
        // The color-based selector texture is shown first. A Facebook picture replaces it later if
        // the profile has a Facebook user.
        m_getFBPortrait = PlayerProfile.gameData.info.GetFbUser() != null;
        m_name = PlayerProfile.gameData.info.gameName;
        // Level is stored zero-based and shown one-based, so level 0 reads "1".
        m_level = (PlayerProfile.gameData.info.level + 1).ToString();

        m_pvpVValue = PlayerProfile.gameData.info.pvpV;
        m_pvpDValue = PlayerProfile.gameData.info.pvpD;
        m_pvpLValue = PlayerProfile.gameData.info.pvpL;
        // With counts 3, 1 and 2, the text becomes "3 <wins> / 1 <draws> / 2 <losses>", where the
        // words come from Localization.
        m_info = string.Format("{0} {1} / {2} {3} / {4} {5}", m_pvpVValue, Localization.Get("PlayerVersus_Wins"), m_pvpDValue, Localization.Get("PlayerVersus_Draws"), m_pvpLValue, Localization.Get("PlayerVersus_Losses"));

        m_color = GetColorByStatus(PlayerProfile.gameData.info.pvpStatus);

        // At most one status button shows: Go Offline while online (0), Go Online while offline
        // (2), and neither while unavailable (1). Play is never shown on the local row.
        NGUITools.SetActive(m_buttonGoOffline.gameObject, m_color == 0);
        NGUITools.SetActive(m_buttonGoOnline.gameObject, m_color == 2);
        NGUITools.SetActive(m_buttonPlay.gameObject, false);
        onChangeStatus = null;
    }

    /// <summary>
    /// Remote mode: the stored player is re-read every LateUpdate, so changes made to that object
    /// elsewhere appear in this row.
    /// </summary>
    public void SetupPlayerInfoItem(ref PlayerInfoRankings player, OnChangeStatus callback)
    {
        m_portrait.mainTexture = GameColors.instance.m_playerBoAndKikkiColors[player.gameColor].m_selectorTex;
        // A null or empty fbId means no Facebook portrait is fetched.
        m_getFBPortrait = !string.IsNullOrEmpty(player.fbId);
        m_name = player.gameName;
        m_level = (player.level + 1).ToString();

        m_pvpVValue = player.pvpV;
        m_pvpDValue = player.pvpD;
        m_pvpLValue = player.pvpL;
        m_info = string.Format("{0} {1} / {2} {3} / {4} {5}", m_pvpVValue, Localization.Get("PlayerVersus_Wins"), m_pvpDValue, Localization.Get("PlayerVersus_Draws"), m_pvpLValue, Localization.Get("PlayerVersus_Losses"));

        m_color = GetColorByStatus(player.pvpStatus);

        NGUITools.SetActive(m_buttonGoOffline.gameObject, false);
        NGUITools.SetActive(m_buttonGoOnline.gameObject, false);
        NGUITools.SetActive(m_buttonPlay.gameObject, true);
        onChangeStatus = callback;
        m_isLocalPlayer = false;
        m_playerInfo = player;
    }

    void LateUpdate()
    {
        // Only remote rows are culled. m_widget is inactive while UIWindow.WidgetInsidePanel
        // reports the master container outside its panel.
        if (!m_isLocalPlayer && m_widget != null && m_masterContainer != null && m_masterContainer.panel != null)
        {
            m_widget.gameObject.SetActive(UIWindow.WidgetInsidePanel(m_masterContainer, m_masterContainer.panel));
        }

        if (m_playerInfo != null && !m_isLocalPlayer)
        {
            // The index is compared, not the raw status. A change between two statuses that map to
            // the same index, such as an unknown value and OFFLINE (both 2), fires no callback.
            if (m_color != GetColorByStatus(m_playerInfo.pvpStatus))
            {
                m_color = GetColorByStatus(m_playerInfo.pvpStatus);
                if (onChangeStatus != null)
                {
                    onChangeStatus();
                }
            }

            // Play is usable only while the listed player is online and the local player is online
            // too. Checking isEnabled first means the button is written only on a change.
            if (!m_buttonPlay.isEnabled && m_color == 0 && PlayerProfile.gameData.info.pvpStatus == FUSE_STATUS.ONLINE)
            {
                m_buttonPlay.isEnabled = true;
            }
            else if(m_buttonPlay.isEnabled && (m_color != 0 || PlayerProfile.gameData.info.pvpStatus != FUSE_STATUS.ONLINE))
            {
                m_buttonPlay.isEnabled = false;
            }

            if (m_getFBPortrait)
            {
                // A null texture means the picture is not ready yet. The flag stays set, and the
                // next frame tries again.
                Texture2D tex = m_playerInfo.GetFbUser().GetPictureTex2D();
                if (tex != null)
                {
                    m_portrait.mainTexture = tex;
                    m_getFBPortrait = false;
                }
            }

            // The row reacts to any of the three counts changing and rewrites the whole text in
            // the same format as setup.
            if (m_playerInfo.pvpV != m_pvpVValue || m_playerInfo.pvpD != m_pvpDValue || m_playerInfo.pvpL != m_pvpLValue)
            {
                m_pvpVValue = m_playerInfo.pvpV;
                m_pvpDValue = m_playerInfo.pvpD;
                m_pvpLValue = m_playerInfo.pvpL;
                m_info = string.Format("{0} {1} / {2} {3} / {4} {5}", m_pvpVValue, Localization.Get("PlayerVersus_Wins"), m_pvpDValue, Localization.Get("PlayerVersus_Draws"), m_pvpLValue, Localization.Get("PlayerVersus_Losses"));
            }
        }
        else if (m_playerInfo == null && m_isLocalPlayer)
        {
            // Local mode polls the profile in the same way, but a status change here never fires
            // onChangeStatus.
            if (m_color != GetColorByStatus(PlayerProfile.gameData.info.pvpStatus)) 
            {
                m_color = GetColorByStatus(PlayerProfile.gameData.info.pvpStatus);
            }

            if (m_getFBPortrait)
            {
                Texture2D tex = PlayerProfile.gameData.info.GetFbUser().GetPictureTex2D();
                if (tex != null)
                {
                    m_portrait.mainTexture = tex;
                    m_getFBPortrait = false;
                }
            }

            if (PlayerProfile.gameData.info.pvpV != m_pvpVValue || PlayerProfile.gameData.info.pvpD != m_pvpDValue || PlayerProfile.gameData.info.pvpL != m_pvpLValue)
            {
                m_pvpVValue = PlayerProfile.gameData.info.pvpV;
                m_pvpDValue = PlayerProfile.gameData.info.pvpD;
                m_pvpLValue = PlayerProfile.gameData.info.pvpL;
                m_info = string.Format("{0} {1} / {2} {3} / {4} {5}", m_pvpVValue, Localization.Get("PlayerVersus_Wins"), m_pvpDValue, Localization.Get("PlayerVersus_Draws"), m_pvpLValue, Localization.Get("PlayerVersus_Losses"));
            }
        }
    }

    /// <summary>
    /// Maps a FUSE_STATUS value to an m_colorSet index: ONLINE gives 0, UNAVAILABLE gives 1, and
    /// OFFLINE or any unknown value gives 2.
    /// </summary>
    private int GetColorByStatus(int status)
    {
        switch(status)
        {
            case FUSE_STATUS.OFFLINE: return 2;
            case FUSE_STATUS.UNAVAILABLE: return 1;
            case FUSE_STATUS.ONLINE: return 0;
            default: return 2;
        }
    }

    public void ButtonPlayPressed()
    {
        // A request goes out only while the local player is online, and only to a stored player
        // whose token differs from the local one, so a row cannot challenge itself. The request
        // screen opens only if RequestPVPMatch returns true.
        if (PlayerProfile.gameData.info.pvpStatus == FUSE_STATUS.ONLINE)
        {
            if (m_playerInfo != null && m_playerInfo.token != PlayerProfile.gameData.info.token)
            {
                if(ManagerNetwork.instance.RequestPVPMatch(m_playerInfo.token))
                {
                    ManagerUIMain.instance.SetupPVPRequest(m_playerInfo, true);
                }
            }
        }
    }

    public void ButtonGoOnlinePressed()
    {
        ManagerSounds.Play("Button click");
        // The profile status is set before the network is told. Assigning m_color updates the LED
        // and label at once, and because the next LateUpdate computes the same index it does not
        // reassign it.
        PlayerProfile.gameData.info.pvpStatus = FUSE_STATUS.ONLINE;
        ManagerNetwork.instance.TogglePVP(true);
        m_color = 0;
        NGUITools.SetActive(m_buttonGoOffline.gameObject, true);
        NGUITools.SetActive(m_buttonGoOnline.gameObject, false);
    }

    public void ButtonGoOfflinePressed()
    {
        ManagerSounds.Play("Button click");
        PlayerProfile.gameData.info.pvpStatus = FUSE_STATUS.OFFLINE;
        ManagerNetwork.instance.TogglePVP(false);
        m_color = 2;
        NGUITools.SetActive(m_buttonGoOffline.gameObject, false);
        NGUITools.SetActive(m_buttonGoOnline.gameObject, true);
    }
}

/// <summary>
/// The PvP status values of PlayerInfo.pvpStatus: 1 available for a match, 0 registered but
/// unavailable, -1 offline or not on PvP (the field's default).
/// </summary>
public static class FUSE_STATUS
{
    public const int ONLINE = 1;
    public const int UNAVAILABLE = 0;
    public const int OFFLINE = -1;
}
