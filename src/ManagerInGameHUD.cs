/*
 * Drives the in-match HUD. StartHUDSinglePlayer or StartHUDMultiplayer fills m_players with one or
 * two players, activates the object and resets the bars. Most other methods find a ControlPlayer's
 * slot with Array.IndexOf and forward to ScreenInGameHUDBar using 1-based player numbers. Update
 * polls every frame: it counts down the show-HUD timer, pushes combo changes only when they differ
 * from the cached values, and refreshes arrow counts and chat balloons. Feedback effects are
 * spawned as children of m_gameHUDPanelPlumes, so IsFeedbackDone and DestroyFeedbackFX both work
 * from that panel's child list.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ManagerInGameHUD : MonoBehaviour
{
    public UIWindow m_gameHUDTitlePlume;
    public UIPanel m_gameHudPanelTitle;
    public UIPanel m_gameHUDPanelPlumes;
    public DialogInGameChat m_dialogChat;
    public ScreenInGameHUDBar m_ingameHUDBar;
    public ScreenInGameHUDAnnounce m_ingameHUDAnnounce;
    public UIButtonChat m_buttonChat;

    /// <summary>
    /// Last combo multiplier sent to the bar per player slot; compared in Update so UpdateComboBars
    /// runs only on a change.
    /// </summary>
    private int[] m_currComboValues;
    private GameColor?[] m_currComboColors;
    public UIWidget m_prefabPlumeFX;
    public UIWidget m_prefabPositiveFeedbackPlumeFX;
    public UIWidget m_prefabNegativeFeedbackPlumeFX;
    public PlumeFXSum m_plumeFXSum;
    public AimingPointsSum m_aimingPointsSum;
    public GameObject m_starPlumeFXPrefab;
    public Transform m_stageTitlePlume;

    public Transform m_feedbackGood1Particle;
    public Transform m_feedbackGood2Particle;
    public Transform m_feedbackGood3Particle;
    public Transform m_feedbackGood4Particle;
    public Transform m_feedbackBadNoPointsParticle;
    public Transform m_feedbackTimeOutParticle;

    public CameraMan m_cameraMan;

    private ControlPlayer[] m_players;
    /// <summary>
    /// Two slots; in Single mode slot 0 holds moves made, in other modes each slot holds 10 minus
    /// the moves made.
    /// </summary>
    private int[] m_playerArrowCount = new int[2];
    /// <summary>
    /// Countdown in seconds; a negative value means idle. When Update pushes it below zero, ShowHUD
    /// runs once and the value stays negative.
    /// </summary>
    private float m_showHUDTimer = -1f;
    private int m_lastTime = 99;

    public void SetupAnnounce(string text)
    {
        // Skipped while an announce is already showing, so a second call neither restarts it nor
        // blocks the UI again.
        if (!m_ingameHUDAnnounce.isActiveAndEnabled)
        {
            ManagerGame.instance.SetUIBlock(true);
            m_ingameHUDAnnounce.SetupHUDAnnounce(text);
            m_ingameHUDAnnounce.SetVisible(true, false);
        }
    }

    public void PlayerAnnounce(ControlPlayer player, bool endOfMatch = false)
    {
        int playerIndex = -1;
        // IndexOf yields -1 for a player not in the array; the try also catches the exception
        // IndexOf throws when m_players is null.
        try { playerIndex = Array.IndexOf(m_players, player); }
        catch (Exception e) { Console.LogError("playerIndex error: " + e); }

        if (playerIndex >= 0)
        {
            // Slot index 0 becomes player number 1 on the bar.
            m_ingameHUDBar.UpdatePlayerTurn(playerIndex + 1, endOfMatch);
        }
    }

    public void SetPowerLabel(ControlPlayer player, ActionPower power, bool isOpponent)
    {
        int playerIndex = Array.IndexOf(m_players, player);
        m_ingameHUDBar.UpdatePowerSelected(power, isOpponent);
        // The label is shown only for a human player; the p1 power slot is the one updated for
        // either player.
        m_ingameHUDBar.m_p1SelectedPower.m_powerLabel.gameObject.SetActive(player is ControlPlayerHuman);
        
        NGUITools.SetActive(m_ingameHUDBar.m_p1SelectedPower.gameObject, true);
    }

    public void CancelPowerLabel()
    {
        NGUITools.SetActive(m_ingameHUDBar.m_p1SelectedPower.gameObject, false);
    }

    public void AnimatePowerCard()
    {
        m_ingameHUDBar.m_p1SelectedPower.AnimateCard();
        // The card is hidden 2 seconds after its animation starts.
        ManagerGame.instance.ExecDelayed(2.0f, delegate ()
        {
            CancelPowerLabel();
        });
    }

    public void SetTimerLabel(ControlPlayer player, float currTime)
    {
        // During the tutorial the timer stays hidden until the current step index passes Match4.
        NGUITools.SetActive(m_ingameHUDBar.m_timer.gameObject, !ManagerTutorial.instance.IsTutorialOn() || ManagerTutorial.instance.GetCurStepIndex() > (int)TutorialStep.Match4);
        
        if (currTime >= 0f)
        {
            if (!m_ingameHUDBar.m_timer.m_label.gameObject.activeSelf) { m_ingameHUDBar.m_timer.m_label.gameObject.SetActive(true); }
            // Rounded and zero-padded: 7.4 gives "07s", and the fill is 7.4 / 30, about 0.25. The
            // tween runs only when the rounded time is between 1 and 10.
            m_ingameHUDBar.m_timer.m_label.text = ((currTime >= 0f) ? Mathf.RoundToInt(currTime).ToString("D2") : 30.ToString()) + "s";
            m_ingameHUDBar.m_timer.m_fill = (currTime) / 30f;
            m_ingameHUDBar.m_timer.SetTweenState(Mathf.RoundToInt(currTime) <= 10 && Mathf.RoundToInt(currTime) > 0);
        }
        else
        {
            // A negative time hides the label and stops the tween, while the timer object itself
            // stays as set above.
            m_ingameHUDBar.m_timer.m_label.gameObject.SetActive(false);
            m_ingameHUDBar.m_timer.SetTweenState(false);
        }
    }

    public void EndRoundVisualUpdate()
    {
        bool[] p1DeadLifes;
        // Slots 0 and 1 are both read, so this needs the two-player setup from
        // StartHUDMultiplayer.
        m_players[0].m_score.GetDeadColors(out p1DeadLifes);

        bool[] p2DeadLifes;
        m_players[1].m_score.GetDeadColors(out p2DeadLifes);

        m_ingameHUDBar.EndRoundVisualUpdate(p1DeadLifes, p2DeadLifes);
    }

    public void SetShowHUDTimer(float value)
    {
        m_showHUDTimer = value;
    }

    public void SetupIntroGameScene(int worldIndex)
    {
        // Zero starts the countdown, so Update calls ShowHUD on its next frame.
        m_showHUDTimer = 0f;
        m_gameHUDTitlePlume.ShowWindow(false, false);
        m_cameraMan.PlayAnimGameScene(worldIndex);
    }

    public void ShowHUD()
    {
        // The timer starts hidden; SetTimerLabel decides its visibility afterwards.
        NGUITools.SetActive(m_ingameHUDBar.m_timer.gameObject, false);
        m_ingameHUDBar.SetVisible(true, false);
    }

    public void HideHUD()
    {
        m_ingameHUDBar.SetVisible(false, false);
        m_gameHUDTitlePlume.HideWindow(false);
    }

    public void StartHUDSinglePlayer()
    {
        gameObject.SetActive(true);
        m_players = new ControlPlayer[1];
        m_players[0] = ManagerGame.instance.m_singlePlayer;
        m_ingameHUDBar.ResetBars(m_players);
        CancelPowerLabel();
    }

    public void StartHUDMultiplayer()
    {
        gameObject.SetActive(true);
        m_players = new ControlPlayer[2];
        m_players[0] = ManagerGame.instance.m_singlePlayer;
        // Picks ManagerGame's second player when its first is a ControlPlayerHuman, and otherwise
        // its first.
        m_players[1] = ManagerGame.instance.m_players[0] is ControlPlayerHuman ? ManagerGame.instance.m_players[1] : ManagerGame.instance.m_players[0];
        
        m_ingameHUDBar.ResetBars(m_players);

        int zoomMode = -1;
        if (ManagerTutorial.instance.IsInTutorialMatch())
        {
            var curStep = ManagerTutorial.instance.GetCurStep();
            // Tutorial steps Match1, Match2 and Match3 map to zoom modes 0, 1 and 2; every other
            // case keeps -1.
            zoomMode = curStep == TutorialStep.Match1 ? 0 : curStep == TutorialStep.Match2 ? 1 : curStep == TutorialStep.Match3 ? 2 : -1;
            ManagerUIMain.instance.m_managerHUD.ToggleBadConnectionIcon(false);
        }
        m_ingameHUDBar.SetZoomMode(zoomMode);
        
        CancelPowerLabel();
    }

    private void Start()
    {
        // Sized by the number of GameColor names but indexed by player slot in Update.
        m_currComboValues = new int[Enum.GetNames(typeof(GameColor)).Length];
        m_currComboColors = new GameColor?[Enum.GetNames(typeof(GameColor)).Length];
    }

    public void UpdateScoreBarsWithPlume(ControlPlayer player, int points, GameColor color)
    {
        var playerIndex = Array.IndexOf(m_players, player);
        // A player missing from m_players gives index -1, which becomes bar number 0.
        m_ingameHUDBar.UpdateScoreBarsWithPlume(playerIndex + 1, points, color);
    }

    public void SetPortraitDesperate(ControlPlayer player)
    {
        var playerIndex = Array.IndexOf(m_players, player);
        m_ingameHUDBar.TogglePortraitDesperate(playerIndex + 1, true);
    }

    public void UpdateScoreBars()
    {
        if (m_players != null)
        {
            for (int i = 0; i < m_players.Length; i++)
            {
                // Unity's bool conversion is false for a destroyed player, so such slots are
                // skipped.
                if (m_players[i])
                {
                    m_ingameHUDBar.UpdateScoreBars(i + 1, m_players[i].m_score.GetVisualScore());
                }
            }
        }
    }

    private void Update()
    {
        float dt = Time.deltaTime;
        
        if (m_showHUDTimer >= 0f)
        {
            // Runs only while the timer is non-negative, so ShowHUD and the archer reveal happen
            // once per SetShowHUDTimer or SetupIntroGameScene call.
            m_showHUDTimer -= dt;
            if (m_showHUDTimer < 0f)
            {
                ShowHUD();
                for (int i = 0; i < m_players.Length; i++)
                {
                    if (m_players[i])
                    {
                        m_players[i].ToggleArcherVisibility(true);
                    }
                }
            }
        }
        
        // Null or destroyed slots are skipped before their combo values are compared with the
        // cache.
        for (int p = 0; p < m_players.Length; p++)
        {
            if (!m_players[p]) continue;

            if (m_currComboValues[p] != m_players[p].m_score.GetCurrComboMul() ||
                m_currComboColors[p] != m_players[p].m_score.GetComboColor())
            {
                m_currComboValues[p] = m_players[p].m_score.GetCurrComboMul();
                m_currComboColors[p] = m_players[p].m_score.GetComboColor();
                m_ingameHUDBar.UpdateComboBars(p + 1, m_players[p].m_score.GetCurrComboMul(), m_players[p].m_score.GetComboColor());
            }
        }

        if (ManagerGame.instance.m_gameMode == GameMode.Single)
        {
            if (m_playerArrowCount[0] != m_players[0].m_numMoves)
            {
                m_playerArrowCount[0] = m_players[0].m_numMoves;
            }
        }
        else
        {
            for (int p = 0; p < m_players.Length; p++)
            {
                // Stores the remaining moves out of 10; for example, 3 moves made gives 7.
                if (m_playerArrowCount[p] != 10 - m_players[p].m_numMoves)
                {
                    m_playerArrowCount[p] = 10 - m_players[p].m_numMoves;
                }
            }
        }
        
        // Both balloons are refreshed every frame, so m_playerBalloon must have at least two
        // entries.
        m_dialogChat.m_playerBalloon[0].UpdateBalloon();
        m_dialogChat.m_playerBalloon[1].UpdateBalloon();
    }

    public void DestroyFeedbackFX()
    {
        foreach (Transform child in m_gameHUDPanelPlumes.transform)
        {
            // Unity destroys objects at the end of the frame, so IsFeedbackDone can still see
            // these children until then.
            Destroy(child.gameObject);
        }
        // Also resets the shared target-plume count kept by TargetPlumeFX.
        TargetPlumeFX.ResetPlumeCount();
    }

    public bool IsFeedbackDone()
    {
        // True once every effect under the plume panel has been destroyed.
        return m_gameHUDPanelPlumes.transform.childCount <= 0;
    }

    public static string CreateStageTitlePlumeFX(UnlockableStage currentStage)
    {
        if (currentStage != null)
        {
            string stageTitle = string.Empty;
            switch (currentStage.m_type)
            {
                case StageType.Cup:
                    // The key is 2 to the power of the remaining wins minus one, floored at 1.
                    // With 4 target wins and 1 current win this gives 2^2 = 4, so
                    // "IntroMatch_Cup_4"; with one win left it gives 1.
                    int stageNumber = (int)Mathf.Pow(2, Mathf.Max(0, currentStage.m_tgtWins - currentStage.m_curWins - 1));
                    stageTitle = Localization.Get("IntroMatch_Cup_" + stageNumber);
                    break;
                case StageType.Qualifiers:
                    stageTitle = Localization.Get("IntroMatch_Qualifier");
                    break;
                case StageType.Challenge:
                    stageTitle = Localization.Get(currentStage.m_name);
                    break;
                case StageType.Ranked:
                    stageTitle = Localization.Get("Group_Challenge_021");
                    break;
            }

            // Stage types not handled above return an empty title.
            return stageTitle;
        }

        Console.LogError("CreateStageTitlePlumeFX: currentStage is NULL!");
        return string.Empty;
    }

    public StarPlumeFX CreateStarPlumeFX(Vector3 position, GameObject prefab, int playerIndex, GameColor color, StarPlumeFXEnd callback = null)
    {
        // Parented to the plume panel through ManagerGame's HUD reference, so IsFeedbackDone waits
        // for it.
        GameObject newObj = NGUITools.AddChild(ManagerGame.instance.m_managerHUD.m_gameHUDPanelPlumes.gameObject, prefab);
        StarPlumeFX starPlumeFX = newObj.GetComponent<StarPlumeFX>();
        starPlumeFX.InitFX(position, Vector3.one, playerIndex, color, 0f, callback);
        return starPlumeFX;
    }

    public ItemPlumeFX CreateItemPlumeFX(Vector3 position, GameObject prefab, int playerIndex, Gem gem)
    {
        GameObject newObj = NGUITools.AddChild(ManagerGame.instance.m_managerHUD.m_gameHUDPanelPlumes.gameObject, prefab);
        ItemPlumeFX itemPlumeFX = newObj.GetComponent<ItemPlumeFX>();
        itemPlumeFX.InitItemPlumeFX(position, Vector3.one * 3f, playerIndex, gem);
        
        return itemPlumeFX;
    }

    public void CreateTargetPlumeFX(Vector3 position, ControlPlayer killedByPlayer, Gem giveGem, int giveAmount, int holyWaterAmount)
    {
        GameObject newObj = NGUITools.AddChild(ManagerGame.instance.m_managerHUD.m_gameHUDPanelPlumes.gameObject, ManagerGame.instance.m_targetPlumePrefab.gameObject);
        TargetPlumeFX targetPlumeFX = newObj.GetComponent<TargetPlumeFX>();

        ControlPlayer tgtPlayer = killedByPlayer;
        Gem gemToPlayer = giveGem;
        // The points bar zooms 0.75 seconds after creation, whether or not the plume has finished.
        ManagerGame.instance.ExecDelayed(0.75f, delegate()
        {
            var tgtPlayerIndex = Array.IndexOf(m_players, tgtPlayer);
            m_ingameHUDBar.ZoomInPointsBar(tgtPlayerIndex);
        });
        // The second argument is 1 when the killer is human, otherwise 0.
        targetPlumeFX.InitTargetPlumeFX(position, (killedByPlayer is ControlPlayerHuman) ? 1 : 0, giveGem, 0f, delegate ()
        {
            // When the plume finishes, giveAmount is credited to the killer; any holy water amount
            // is shown as a negative on the opponent's bar, in the given gem's colour.
            UpdateScoreBarsWithPlume(tgtPlayer, giveAmount, gemToPlayer.m_color);
            if (holyWaterAmount > 0)
            {
                UpdateScoreBarsWithPlume(tgtPlayer.m_opponentPlayer, -holyWaterAmount, gemToPlayer.m_color);
            }
        });
    }

    public void CreatePointsPlumeFX(Vector3 position, int points, GameColor color)
    {
        GameObject newObj = NGUITools.AddChild(m_gameHUDPanelPlumes.gameObject, m_prefabPlumeFX.gameObject);
        newObj.GetComponent<PlumeFX>().InitPlumeFX(position, color, points);
        // Adds the points to the running on-screen sum for that colour as well.
        ManagerGame.instance.m_managerHUD.m_plumeFXSum.AddPoints(color, points);
    }


    public void CreateFeedbackPlumeFX(FeedbackPlumeType plumeType)
    {
        GameObject newObj;
        string plumeText = Localization.Get("Feedback_" + plumeType.ToString());
        // The lowercase name plus an "x" for the Good types; for example Good2 plays "Feedback
        // good2x".
        string sfxName = "Feedback " + plumeType.ToString().ToLower();

        GameColor color = GameColor.Null;
        Transform particlePrefab = null;

        switch (plumeType)
        {
            case FeedbackPlumeType.Good1:
                particlePrefab = m_feedbackGood1Particle;
                color = GameColor.Blue;
                newObj = NGUITools.AddChild(m_gameHUDPanelPlumes.gameObject, m_prefabPositiveFeedbackPlumeFX.gameObject);
                sfxName += "x";
                break;
            case FeedbackPlumeType.Good2:
                particlePrefab = m_feedbackGood2Particle;
                color = GameColor.Blue;
                newObj = NGUITools.AddChild(m_gameHUDPanelPlumes.gameObject, m_prefabPositiveFeedbackPlumeFX.gameObject);
                sfxName += "x";
                break;
            case FeedbackPlumeType.Good3:
                ManagerSounds.Play("applause");
                particlePrefab = m_feedbackGood3Particle;
                color = GameColor.Blue;
                newObj = NGUITools.AddChild(m_gameHUDPanelPlumes.gameObject, m_prefabPositiveFeedbackPlumeFX.gameObject);
                sfxName += "x";
                break;
            case FeedbackPlumeType.Good4:
                ManagerSounds.Play("applause");
                particlePrefab = m_feedbackGood4Particle;
                color = GameColor.Blue;
                newObj = NGUITools.AddChild(m_gameHUDPanelPlumes.gameObject, m_prefabPositiveFeedbackPlumeFX.gameObject);
                sfxName += "x";
                break;
            case FeedbackPlumeType.BadNoPoints:
                newObj = NGUITools.AddChild(m_gameHUDPanelPlumes.gameObject, m_prefabNegativeFeedbackPlumeFX.gameObject);
                // This plume removes itself after 3 seconds; its text is shown through
                // SetupAnnounce instead of the plume, and it is not initialized below.
                Destroy(newObj, 3f);
                SetupAnnounce(plumeText);
                break;
            case FeedbackPlumeType.TimeOut:
                color = GameColor.Red;
                newObj = NGUITools.AddChild(m_gameHUDPanelPlumes.gameObject, m_prefabNegativeFeedbackPlumeFX.gameObject);
                break;
            default:
                newObj = NGUITools.AddChild(m_gameHUDPanelPlumes.gameObject, m_prefabPositiveFeedbackPlumeFX.gameObject);
                break;
        }

        if (particlePrefab)
        {
            GameObject effect = NGUITools.AddChild(m_gameHUDPanelPlumes.gameObject, particlePrefab.gameObject);
            // Particle effects are removed after 3 seconds.
            Destroy(effect, 3f);
        }

        ManagerSounds.Play(sfxName);
        
        if (plumeType != FeedbackPlumeType.BadNoPoints)
        {
            // Feedback plumes start at this HUD object's own position.
            newObj.GetComponent<PlumeFX>().InitFeedBackPlumeFX(transform.position, color, plumeText);
        }
    }

    public bool AllowSendMsg(int playerIndex = 0)
    {
        // Only slots 0 and 1 exist in the chat dialog.
        if (playerIndex < 0 || playerIndex > 1)
        {
            Console.LogError("PLAYER INDEX OUT OF RANGE! " + playerIndex);
            return false;
        }

        return !m_dialogChat.m_playerBalloon[playerIndex].IsAnimating();
    }

    public bool SetupChatWindow()
    {
        var option = !m_dialogChat.IsVisible();
        // Shows the chat only when its show counter is below 1 and hides it only when the counter
        // is above 0. The return value is whether the chat was visible before the call.
        if ((option && m_dialogChat.m_uiWindow.m_currShowCounter < 1) || (!option && m_dialogChat.m_uiWindow.m_currShowCounter > 0))
        {
            m_dialogChat.SetVisible(option);
        }

        return !option;
    }

    public void ToggleBadConnectionIcon(bool option)
    {
        m_ingameHUDBar.ToggleBadConnectionIcon(option);
    }

    public void UpdatePlayerCheckIcons()
    {
        // Once both turn-done icons are enabled, both are cleared together.
        if (m_ingameHUDBar.m_p1TurnDone.enabled && m_ingameHUDBar.m_p2TurnDone.enabled)
        {
            m_ingameHUDBar.TogglePlayerCheckIcon(1, false);
            m_ingameHUDBar.TogglePlayerCheckIcon(2, false);
        }
    }

    public void TogglePlayerCheckIcon(ControlPlayer player, bool option)
    {
        int playerIndex = -1;
        try { playerIndex = Array.IndexOf(m_players, player); }
        catch (Exception e) { Console.LogError("playerIndex error: " + e); }

        if (playerIndex >= 0)
        {
            // The slot index is shifted to the bar's 1-based player number.
            m_ingameHUDBar.TogglePlayerCheckIcon(playerIndex + 1, option);
        }
    }
}

/// <summary>
/// Feedback plume after a shot; the name builds the localization key "Feedback_&lt;name&gt;" and the
/// sound name.
/// </summary>
public enum FeedbackPlumeType
{
    Good1,
    Good2,
    Good3,
    Good4,
    BadNoPoints,
    TimeOut,
}
