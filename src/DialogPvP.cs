/*
 * Shows a PvP challenge dialog for one opponent, either as the sender waiting for an answer or as
 * the receiver deciding to accept or refuse. SetupDialogPVP must run first. It fills the labels,
 * picks the timeout and resets the countdown that LateUpdate then runs each frame. LateUpdate also
 * swaps in the opponent's Facebook picture once it has loaded. The timeout, the close button and
 * the No button all end in CloseScreen, which tells the network manager to resume (sender) or
 * refuse (receiver) and then enters the exit state given at setup.
 */
using UnityEngine;

public class DialogPvP : ScreenBase
{
    [Header("PvP dialog:", order = 2)]
    public UILabel m_player;

    public UILabel m_level;
    public UILabel m_title;
    public UITexture m_portrait;

    public UIButton m_yes;
    public UIButton m_no;
    public UIButton m_close;

    public Transform m_receiveContainer;
    public Transform m_timerContainer;
    public UILabel m_timerLabel;
    public UISprite m_timerFill;

    private bool m_isMyRequest;
    private bool m_getFBPortrait;
    private PlayerInfoRankings m_playerInfo;
    /// <summary>
    /// Seconds left before the dialog closes itself. A negative value means no countdown is
    /// running, which is also how LateUpdate stops after the time is up.
    /// </summary>
    private float m_timerExit = -1;
    private UIState m_exitState = UIState.MainMenu;

    public void SetupDialogPVP(PlayerInfoRankings player, bool sending, UIState exitState)
    {
        m_exitState = exitState;
        m_playerInfo = player;
        m_isMyRequest = sending;
        m_title.text = (m_isMyRequest) ? Localization.Get("PlayerVersus_Awaiting") : Localization.Get("PlayerVersus_NewChallenger");

        m_player.text = player.gameName;
        // Shown one higher than the stored value, so a stored level of 0 reads as 1.
        m_level.text = (player.level + 1).ToString();

        // The colour texture stays as the portrait until a Facebook picture arrives; the flag set
        // below tells LateUpdate to keep asking for it.
        m_portrait.mainTexture = GameColors.instance.m_playerBoAndKikkiColors[player.gameColor].m_selectorTex;
        m_getFBPortrait = (string.IsNullOrEmpty(player.fbId) == false);

        // The sender only sees the close button later, after half the wait has passed (see
        // LateUpdate).
        NGUITools.SetActive(m_close.gameObject, false);
        m_timerExit = (m_isMyRequest) ? g_Globals.m_pvpSendingTimeoutSeconds : g_Globals.m_pvpReceivingTimeoutSeconds;
        m_timerLabel.text = m_timerExit.ToString();
        m_timerFill.fillAmount = 1f;
        NGUITools.SetActive(m_timerContainer.gameObject, true);

        NGUITools.SetActive(m_receiveContainer.gameObject, !m_isMyRequest);

        if (sending == false) //Is new challenge, if we initiated challenge dont play sound
        {
            ManagerSounds.Play("Versus pvp", 0.2f);
            ManagerSounds.Play("Versus new challenger", 1.2f);
        }
    }

    private void LateUpdate()
    {
        if (m_playerInfo != null && m_getFBPortrait == true)
        {
            // Asked every frame until GetPictureTex2D returns a texture, then the flag is cleared
            // so the swap happens once.
            Texture2D picture = m_playerInfo.GetFbUser().GetPictureTex2D();
            if (picture != null)
            {
                m_portrait.mainTexture = picture;
                m_getFBPortrait = false;
            }
        }

        if (m_timerExit >= 0)
        {
            float fullTime = (m_isMyRequest) ? g_Globals.m_pvpSendingTimeoutSeconds : g_Globals.m_pvpReceivingTimeoutSeconds;
            // Example: with 7.6 seconds left the label shows "08"; negative values are clamped to
            // 0 and show as "00".
            m_timerLabel.text = Mathf.Max(0, m_timerExit).ToString("00");
            // The fill runs from 1 down to 0, e.g. 12 of 30 seconds left gives 0.4.
            m_timerFill.fillAmount = m_timerExit/fullTime;
            if (m_isMyRequest && m_close.isActiveAndEnabled == false) //show close button
            {
                // For the sender, the close button appears once less than half the timeout
                // remains, e.g. under 15 s of 30; this check only runs while the button is
                // inactive, so it is not hidden again.
                NGUITools.SetActive(m_close.gameObject, m_timerExit < fullTime*0.5f);
            }

            m_timerExit -= Time.deltaTime;
            // Time up closes the dialog the same way the close button does: the sender resumes,
            // the receiver sends a refusal.
            if (m_timerExit < 0) //time up
            {
                NGUITools.SetActive(m_timerContainer.gameObject, false);
                CloseScreen();
            }
        }
    }

    public void ButtonYesPressed()
    {
        ManagerSounds.Play("Button click");
        ManagerNetwork.instance.RespondPVPRequest(true);
    }

    public void ButtonNoPressed()
    {
        ManagerSounds.Play("Button click");
        ManagerNetwork.instance.RespondPVPRequest(false);
        ButtonCloseClick();
    }

    /// <summary>
    /// isError = true skips ResumePVP for the sender; the receiver sends a refusal in either case.
    /// </summary>
    public void CloseScreen(bool isError=false)
    {
        if(m_isMyRequest) //request sender, showing awaiting dialog
        {
            if (isError==false) ManagerNetwork.instance.ResumePVP();
        }
        else //request receiver, showing confirm/reject dialog
        {                 
            ManagerNetwork.instance.RespondPVPRequest(false); //so other notified immediately
        }
        
        ManagerUIMain.instance.EnterState(m_exitState);
    }

    public override void ButtonCloseClick()
    {
        ManagerSounds.Play("Button click");
        CloseScreen(false);
    }
        
}
