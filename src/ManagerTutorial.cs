using UnityEngine;

/// <summary>
/// First-time guidance: the five training matches L001 to L005 with their in-match lessons, the menu
/// steps between them (shop, profile, first online match, cards, PvP), and the Wisey helper box and
/// highlight that show each lesson. The main step lives in the player's progress
/// (PlayerProfile.gameData.progress.m_tutorialStep) and in the saved login, so it survives a restart.
/// </summary>
public class ManagerTutorial : MonoBehaviour
{
    public static ManagerTutorial instance;

    /// <summary>
    /// Set while Paws shoots badly on purpose during the first match's lessons; the HUD then keeps the
    /// player's bars as they are at the end of the round.
    /// </summary>
    public static bool m_pawsBadShoot = false;

    /// <summary>
    /// The training stages in play order; the match of step MatchN (and of Menu4 for the last one)
    /// is played on them.
    /// </summary>
    private static readonly string[] m_trainingStages = { "L001", "L002", "L003", "L004", "L005" };

    /// <summary>
    /// The cards the player carries into each training match, by element slot (fire, ice, magic);
    /// "0" is an empty slot. The power lessons start with the fourth match.
    /// </summary>
    private static readonly string[][] m_trainingDecks = {
        new string[] { "0", "0", "0" },
        new string[] { "0", "0", "0" },
        new string[] { "0", "0", "0" },
        new string[] { "F0", "0", "M4" },
        new string[] { "F0", "I0", "M4" },
    };

    /// <summary>
    /// The first lesson of each training match.
    /// </summary>
    private static readonly TutorialInGameStep[] m_firstLessons = {
        TutorialInGameStep.Aim, TutorialInGameStep.PointsEstimate, TutorialInGameStep.Bomb,
        TutorialInGameStep.UsePower, TutorialInGameStep.Timer,
    };

    /// <summary>
    /// Seconds the timer lesson waits before the hand shows where to tap to go on.
    /// </summary>
    private const float m_timerLessonTime = 3f;

    public bool m_firstLevelUp = false;
    public bool m_defeatedByMango = false;
    /// <summary>
    /// The coat chosen for the first online match; the profile screen and the online intro lead to it.
    /// </summary>
    public UICoatBase m_firstMultiplayerMatch = null;
    /// <summary>
    /// True while the current lesson waits for its item (heart or bomb) to be put on the board.
    /// </summary>
    public bool m_needPrepareBoard = false;

    private TutorialMenuStep m_menuStep = TutorialMenuStep.Null;
    private TutorialInGameStep m_inGameStep = TutorialInGameStep.Null;
    private int m_localizationNum = 1;
    private UnlockableStage m_trainingStage = null;
    private PlayerProgress m_syncedProgress = null;
    private bool m_menuGuidancePending = false;
    private bool m_lessonVisualPending = false;
    private bool m_lessonAIApplied = false;
    private float m_pawsDifficulty = -1f;

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if (PlayerProfile.gameData == null || ManagerUIMain.instance == null)
        {
            return;
        }
        PlayerProgress progress = PlayerProfile.gameData.progress;
        if (progress != null && progress != m_syncedProgress && progress.m_stages.Count > 0)
        {
            SyncStep(progress);
        }

        UIState uiState = ManagerUIMain.instance.GetCurrUIState();
        if (m_menuGuidancePending && (uiState == UIState.MainMenu || uiState == UIState.MainMenuTutorial)
            && !ManagerUIMain.instance.m_windowLevelFeedback.IsVisible() && !ManagerUIMain.instance.m_loadingOverlay.IsVisible())
        {
            m_menuGuidancePending = false;
            ShowMenuGuidance();
        }

        if (IsInTutorialMatch() && IsMatchInPlay())
        {
            ControlPlayer current = ManagerGame.instance.GetCurrPlayer();
            bool humanTurn = current != null && current == ManagerGame.instance.m_singlePlayer;
            // A lesson set before the match shows on the player's first turn.
            if (m_lessonVisualPending && humanTurn)
            {
                m_lessonVisualPending = false;
                ShowLesson();
            }
            // The turn has passed to the opponent: after the first shot it is his turn to learn
            // about, and an unfinished timer lesson ends with the player's turn.
            if (!humanTurn && !m_lessonVisualPending && m_inGameStep == TutorialInGameStep.Shoot)
            {
                SetTutorialInGameStep(TutorialInGameStep.Turns);
            }
            else if (!humanTurn && !m_lessonVisualPending && m_inGameStep == TutorialInGameStep.Timer)
            {
                ManagerUIMain.instance.m_screenTutorialHighlight.ExitTimerTutorial();
            }
        }
    }

    #region Steps

    /// <summary>
    /// The main step; a value past PVP means the tutorial is over, a negative one that no progress
    /// has been loaded yet.
    /// </summary>
    public TutorialStep GetCurStep()
    {
        return (TutorialStep)GetCurStepIndex();
    }

    public int GetCurStepIndex()
    {
        return (PlayerProfile.gameData == null || PlayerProfile.gameData.progress == null) ? -1 : PlayerProfile.gameData.progress.m_tutorialStep;
    }

    public TutorialStatus GetCurStatus()
    {
        int step = GetCurStepIndex();
        return (step >= 0 && step <= (int)TutorialStep.PVP) ? TutorialStatus.On : TutorialStatus.Off;
    }

    public bool IsTutorialOn()
    {
        return GetCurStatus() == TutorialStatus.On;
    }

    public TutorialMenuStep GetCurMenuStep()
    {
        return IsTutorialOn() ? m_menuStep : TutorialMenuStep.Null;
    }

    public TutorialInGameStep GetCurInGameStep()
    {
        return IsInTutorialMatch() ? m_inGameStep : TutorialInGameStep.Null;
    }

    /// <summary>
    /// Moves the tutorial on. With both flags off a tutorial coat was pressed: the step's training
    /// match starts (Menu1 to Menu3 first become their Match step; Match1 and Menu4 play L001 and
    /// L005 as they are). With stepDone the current step is finished by the screen that calls (cup,
    /// ranked or PvP intro); with afterMatch a won match finishes it and the after-match screens go on.
    /// </summary>
    public void UpdateNextTutorialStep(bool stepDone, bool afterMatch = true)
    {
        if (IsTutorialOn())
        {
            int stage = GetStepStageIndex(GetCurStep());
            if (!stepDone && !afterMatch)
            {
                if (stage >= 0)
                {
                    SetStep(GetPlayStep(stage));
                    StartTrainingMatch(stage);
                }
                else
                {
                    // Nothing to play at this step: the menu shows the step's guidance again.
                    ManagerUIMain.instance.HideLoadingOverlay();
                    m_menuGuidancePending = true;
                }
                return;
            }
            SetStep(GetCurStepIndex() + 1);
        }
        EndTrainingMatch();
        ContinueAfterMatch(afterMatch);
    }

    /// <summary>
    /// After a lost training match the tutorial goes back to the menu step whose coat offers that
    /// match again; a lost first online match asks for a new one. The after-match screens go on.
    /// </summary>
    public void UpdatePreviousTutorialStep()
    {
        if (IsTutorialOn())
        {
            int stage = GetTrainingIndex(GetMatchStage());
            if (stage >= 0)
            {
                SetStep(GetReplayStep(stage));
            }
            else if (GetCurStep() == TutorialStep.Menu5)
            {
                SetTutorialMenuStep(TutorialMenuStep.Profile);
            }
        }
        EndTrainingMatch();
        ContinueAfterMatch(true);
    }

    public void SetTutorialMenuStep(TutorialMenuStep step)
    {
        m_menuStep = step;
        SetHighlight(false, false, false, null, Vector3.one);
        if (step == TutorialMenuStep.Null)
        {
            SetWiseyBoxPosition(BoxPosition.None, WiseyState.Information);
        }
        // The guidance of the new step shows once the menu is on screen.
        m_menuGuidancePending = step != TutorialMenuStep.Null && step != TutorialMenuStep.CardPicker;
    }

    /// <summary>
    /// Enters a lesson of the training match: its text number, the opponent's obligations and the
    /// box and highlight it needs (shown once the match is being played).
    /// </summary>
    public void SetTutorialInGameStep(TutorialInGameStep step)
    {
        m_inGameStep = step;
        m_localizationNum = GetLessonNumber(step);
        m_needPrepareBoard = step == TutorialInGameStep.Heal || step == TutorialInGameStep.EmptyBarHeal || step == TutorialInGameStep.Bomb;
        m_lessonAIApplied = false;
        ApplyLessonAI();
        if (IsMatchInPlay())
        {
            ShowLesson();
        }
        else
        {
            m_lessonVisualPending = true;
        }
    }

    public void SetCurrLocalizationNum(int n)
    {
        m_localizationNum = n;
    }

    #endregion

    #region Box and texts

    /// <summary>
    /// Places the Wisey box (None takes it off screen) and sets Wisey's mood; a Warning shakes it.
    /// </summary>
    public void SetWiseyBoxPosition(BoxPosition pos, WiseyState state)
    {
        ScreenTutorialBox box = ManagerUIMain.instance.m_screenTutorialBox;
        if (pos != BoxPosition.None && !box.isActiveAndEnabled)
        {
            box.SetVisible(true, false, false, false);
        }
        bool moved = box.m_tutorial.m_position != pos;
        box.m_tutorial.m_position = pos;
        box.m_state = state;
        if (pos != BoxPosition.None && (moved || state == WiseyState.Warning))
        {
            box.DoShake();
        }
    }

    /// <summary>
    /// The box's text: "Tutorial_Wisey_" + what it is about (Defeat, LevelUp, the menu step, or
    /// MatchN for the lessons of the Nth training match) + "_" + the text's three-digit number.
    /// </summary>
    public string GetTutorialLocalization()
    {
        string about;
        int num = 1;
        int stage = GetTrainingIndex(GetMatchStage());
        if (m_defeatedByMango)
        {
            about = "Defeat";
        }
        else if (m_firstLevelUp)
        {
            about = "LevelUp";
        }
        else if (GetCurMenuStep() != TutorialMenuStep.Null)
        {
            about = m_menuStep.ToString();
        }
        else if (IsInTutorialMatch() && stage >= 0 && m_inGameStep != TutorialInGameStep.Null)
        {
            about = "Match" + (stage + 1);
            num = m_localizationNum;
        }
        else
        {
            about = GetCurStep().ToString();
        }
        return Localization.Get("Tutorial_Wisey_" + about + "_" + num.ToString("D3"));
    }

    public void ShowFirstLevelUp()
    {
        m_firstLevelUp = true;
        SetWiseyBoxPosition(BoxPosition.LevelUp, WiseyState.Information);
    }

    #endregion

    #region Gates

    /// <summary>
    /// A match on a training stage, whether or not the tutorial is on.
    /// </summary>
    public bool IsTutorialLevel()
    {
        return GetTrainingIndex(GetMatchStage()) >= 0;
    }

    public bool IsInTutorialMatch()
    {
        return IsTutorialOn() && IsTutorialLevel();
    }

    /// <summary>
    /// The menu offers only the training coat until the five training matches are won.
    /// </summary>
    public bool ShowOnlyTrainingCoat()
    {
        return IsTutorialOn() && GetCurStepIndex() < (int)TutorialStep.Menu5;
    }

    /// <summary>
    /// The chest comes with the cup, after the first online match.
    /// </summary>
    public bool ShowChestButton()
    {
        return !IsTutorialOn() || GetCurStepIndex() >= (int)TutorialStep.Cup;
    }

    /// <summary>
    /// In a training match the player has cards of an element only when the match's deck holds one.
    /// </summary>
    public bool ShowPowerButton(Elemental elem)
    {
        int stage = GetTrainingIndex(GetMatchStage());
        if (!IsInTutorialMatch() || stage < 0)
        {
            return true;
        }
        return (int)elem < m_trainingDecks[stage].Length && m_trainingDecks[stage][(int)elem] != "0";
    }

    /// <summary>
    /// The wins over the training stages (one mango per win, up to each stage's target).
    /// </summary>
    public int TotalWinMangos()
    {
        int total = 0;
        foreach (string id in m_trainingStages)
        {
            UnlockableStage stage;
            if (PlayerProfile.gameData.progress.m_stages.TryGetValue(id, out stage))
            {
                total += Mathf.Min(stage.m_curWins, stage.m_tgtWins);
            }
        }
        return total;
    }

    #endregion

    #region Match

    /// <summary>
    /// Called by the board before it drops new targets in a training match: puts the lesson's item
    /// on the first new target, and lifts the opponent's obligation once that item has gone.
    /// </summary>
    public void PrepareBoard()
    {
        Item item = m_inGameStep == TutorialInGameStep.Bomb ? Item.Bomb
            : (m_inGameStep == TutorialInGameStep.Heal || m_inGameStep == TutorialInGameStep.EmptyBarHeal) ? Item.Health : Item.None;
        if (item == Item.None)
        {
            return;
        }
        if (m_needPrepareBoard)
        {
            if (item == Item.Bomb)
            {
                ControlTarget.SetItems(new Item[] { Item.Bomb });
            }
            ManagerGame.instance.m_board.ForceChainCreation(GameColor.Null, item, true);
            m_needPrepareBoard = false;
        }
        else if (ControlTarget.GetItemCount(item) == 0 && ManagerGame.instance.m_playerComputer != null)
        {
            ComputerAI ai = ManagerGame.instance.m_playerComputer.m_ai;
            ai.m_forbiddenItems = null;
            ai.m_obligatoryItems = null;
            ai.m_obligatoryColors = null;
        }
    }

    /// <summary>
    /// Called when the opponent starts a turn of a training match (powerCode is its choice when it
    /// answered at once, empty while it thinks): applies the lesson's obligations, and in the first
    /// match Paws shoots badly while the lessons run.
    /// </summary>
    public void ComputerDecision(string powerCode)
    {
        ControlPlayerComputer computer = ManagerGame.instance.m_playerComputer;
        if (computer == null)
        {
            return;
        }
        ApplyLessonAI();
        if (GetTrainingIndex(GetMatchStage()) == 0)
        {
            if (m_pawsDifficulty < 0f)
            {
                m_pawsDifficulty = computer.m_ai.m_difficultyLevel;
            }
            m_pawsBadShoot = m_inGameStep != TutorialInGameStep.Null && m_inGameStep != TutorialInGameStep.RedBlock;
            computer.m_ai.SetDifficultyLevel(m_pawsBadShoot ? 0f : m_pawsDifficulty);
        }
        if (!string.IsNullOrEmpty(powerCode) && powerCode != "0")
        {
            Console.Log("ManagerTutorial: the opponent plays " + powerCode + " in lesson " + m_inGameStep);
        }
    }

    #endregion

    #region Internals

    /// <summary>
    /// Stores the main step in the progress and in the saved login, and sets the menu step it opens
    /// with: the shop at Menu5, the cards at Ranked, the PvP list at PVP.
    /// </summary>
    private void SetStep(int step)
    {
        bool changed = PlayerProfile.gameData.progress.m_tutorialStep != step;
        PlayerProfile.gameData.progress.m_tutorialStep = step;
        PlayerProfile.gameData.login.tutorialStep = step;
        PlayerProfile.SaveGame(true);
        if (changed)
        {
            Console.Log("ManagerTutorial: step " + step + " (" + (TutorialStep)step + ")");
            SetTutorialMenuStep(GetOpeningMenuStep(step));
        }
    }

    private static TutorialMenuStep GetOpeningMenuStep(int step)
    {
        return step == (int)TutorialStep.Menu5 ? TutorialMenuStep.Packs
            : step == (int)TutorialStep.Ranked ? TutorialMenuStep.Cards
            : step == (int)TutorialStep.PVP ? TutorialMenuStep.PVP : TutorialMenuStep.Null;
    }

    /// <summary>
    /// New progress from the server: the step is the furthest of the server's, the saved one and the
    /// one the training wins prove; a match step not being played goes back to its menu step.
    /// </summary>
    private void SyncStep(PlayerProgress progress)
    {
        m_syncedProgress = progress;
        int won = 0;
        UnlockableStage stage;
        while (won < m_trainingStages.Length && progress.m_stages.TryGetValue(m_trainingStages[won], out stage) && stage.m_curWins >= Mathf.Max(1, stage.m_tgtWins))
        {
            won++;
        }
        int step = Mathf.Max(Mathf.Max(progress.m_tutorialStep, PlayerProfile.gameData.login.tutorialStep), won == 0 ? 0 : GetPlayStep(won - 1) + 1);
        if (step == (int)TutorialStep.Match2 || step == (int)TutorialStep.Match3 || step == (int)TutorialStep.Match4)
        {
            step--;
        }
        SetStep(step);
        // A menu step reached before keeps its place; otherwise the step opens with its own.
        if (m_menuStep == TutorialMenuStep.Null && GetOpeningMenuStep(step) != TutorialMenuStep.Null)
        {
            SetTutorialMenuStep(GetOpeningMenuStep(step));
        }
        m_menuGuidancePending = m_menuStep != TutorialMenuStep.Null && m_menuStep != TutorialMenuStep.CardPicker;

        // The menu on screen follows the tutorial: the reduced menu while only the training coat is
        // offered, with the coats of the loaded progress.
        UIState state = ManagerUIMain.instance.GetCurrUIState();
        if (state == UIState.MainMenu || state == UIState.MainMenuTutorial)
        {
            UIState menu = ShowOnlyTrainingCoat() ? UIState.MainMenuTutorial : UIState.MainMenu;
            if (menu != state)
            {
                ManagerUIMain.instance.EnterState(menu);
            }
            if (ManagerUIMain.instance.m_windowLevelSelector.isActiveAndEnabled)
            {
                ManagerUIMain.instance.m_windowLevelSelector.FillStagesGridMainMenu();
            }
            // The bottom bar's cards and chest buttons are gated by the step: set them again for it.
            ManagerUIMain.instance.m_screenBarBottom.SetupBarBottom(BarState.Menu);
            // The event carousel lists the event stages of the new progress.
            if (ManagerUIMain.instance.m_screenStartEventSelector.isActiveAndEnabled)
            {
                ManagerUIMain.instance.m_screenStartEventSelector.FillEventsList();
            }
        }
    }

    /// <summary>
    /// The training stage (0 to 4) that a coat pressed at this step plays, -1 when none.
    /// </summary>
    private static int GetStepStageIndex(TutorialStep step)
    {
        switch (step)
        {
            case TutorialStep.Match1: return 0;
            case TutorialStep.Menu1: case TutorialStep.Match2: return 1;
            case TutorialStep.Menu2: case TutorialStep.Match3: return 2;
            case TutorialStep.Menu3: case TutorialStep.Match4: return 3;
            case TutorialStep.Menu4: return 4;
        }
        return -1;
    }

    /// <summary>
    /// The step while training stage n is played: Match1 to Match4, and Menu4 for the fifth.
    /// </summary>
    private static int GetPlayStep(int stage)
    {
        return stage == 0 ? (int)TutorialStep.Match1 : stage < 4 ? 2 * stage : (int)TutorialStep.Menu4;
    }

    /// <summary>
    /// The step whose menu offers training stage n again: Match1 for L001, Menu1 to Menu4 after.
    /// </summary>
    private static int GetReplayStep(int stage)
    {
        return stage == 0 ? (int)TutorialStep.Match1 : 2 * stage - 1;
    }

    private static int GetTrainingIndex(UnlockableStage stage)
    {
        return stage == null ? -1 : System.Array.IndexOf(m_trainingStages, stage.m_id);
    }

    /// <summary>
    /// The stage of the current (or just finished) match.
    /// </summary>
    private UnlockableStage GetMatchStage()
    {
        UnlockableStage stage = ManagerGame.instance != null ? ManagerGame.instance.m_stageSelected : null;
        return stage ?? m_trainingStage;
    }

    private bool IsMatchInPlay()
    {
        if (ManagerGame.instance == null || ManagerUIMain.instance.GetCurrUIState() != UIState.InGame)
        {
            return false;
        }
        GameState state = ManagerGame.instance.m_gameState;
        return state == GameState.PlayerTurn || state == GameState.Wait || state == GameState.WaitSimulation;
    }

    /// <summary>
    /// Starts training match n against its boss, with the match's cards and its first lesson.
    /// </summary>
    private void StartTrainingMatch(int stageIndex)
    {
        UnlockableStage stage;
        if (!PlayerProfile.gameData.progress.m_stages.TryGetValue(m_trainingStages[stageIndex], out stage))
        {
            Console.LogError("ManagerTutorial: training stage " + m_trainingStages[stageIndex] + " is not in the progress.");
            ManagerUIMain.instance.HideLoadingOverlay();
            return;
        }
        m_trainingStage = stage;
        m_defeatedByMango = false;
        m_pawsBadShoot = false;
        m_pawsDifficulty = -1f;
        PlayerProfile.gameData.info.selCardIds = (string[])m_trainingDecks[stageIndex].Clone();
        ManagerGame.instance.SetGameMode(GameMode.Multiplayer, stage);
        SetTutorialInGameStep(m_firstLessons[stageIndex]);
        ManagerUIMain.instance.SetupIntroMatch(stage, null, -1f);
    }

    /// <summary>
    /// The result of the training match has been taken: its lessons end.
    /// </summary>
    private void EndTrainingMatch()
    {
        m_trainingStage = null;
        m_inGameStep = TutorialInGameStep.Null;
        m_needPrepareBoard = false;
        m_lessonVisualPending = false;
        m_pawsBadShoot = false;
        SetHighlight(false, false, false, null, Vector3.one);
    }

    /// <summary>
    /// The after-match screens wait for the tutorial's answer; this lets them go on.
    /// </summary>
    private void ContinueAfterMatch(bool afterMatch)
    {
        if (afterMatch && ManagerUIMain.instance.GetCurrUIState() == UIState.PointsCounter)
        {
            ManagerUIMain.instance.SetupGameOver();
        }
    }

    /// <summary>
    /// The number of the lesson's text within its match (Tutorial_Wisey_MatchN_00x).
    /// </summary>
    private static int GetLessonNumber(TutorialInGameStep step)
    {
        switch (step)
        {
            case TutorialInGameStep.Shoot: case TutorialInGameStep.Turns:
            case TutorialInGameStep.Combo: case TutorialInGameStep.FirePower:
            case TutorialInGameStep.RainbowFeather: case TutorialInGameStep.MagicPower: return 2;
            case TutorialInGameStep.Stars: case TutorialInGameStep.Heal: case TutorialInGameStep.IcePower: return 3;
            case TutorialInGameStep.RedBlock: case TutorialInGameStep.EmptyBarHeal: return 4;
        }
        return 1;
    }

    /// <summary>
    /// The opponent's part of the lesson, set once per lesson: he leaves the heart or the bomb to the
    /// player, or must take the heart himself when the player learns about empty bars.
    /// </summary>
    private void ApplyLessonAI()
    {
        // Before the match is on screen the opponent is not the one of this match yet.
        if (m_lessonAIApplied || ManagerGame.instance == null || ManagerGame.instance.m_playerComputer == null || !IsInTutorialMatch()
            || ManagerUIMain.instance.GetCurrUIState() != UIState.InGame)
        {
            return;
        }
        m_lessonAIApplied = true;
        ComputerAI ai = ManagerGame.instance.m_playerComputer.m_ai;
        ai.m_forbiddenItems = m_inGameStep == TutorialInGameStep.Heal ? new Item[] { Item.Health }
            : m_inGameStep == TutorialInGameStep.Bomb ? new Item[] { Item.Bomb } : null;
        ai.m_obligatoryItems = m_inGameStep == TutorialInGameStep.EmptyBarHeal ? new Item[] { Item.Health } : null;
        ai.m_obligatoryColors = null;
    }

    /// <summary>
    /// Shows the box and highlight of the current lesson.
    /// </summary>
    private void ShowLesson()
    {
        ScreenTutorialHighlight highlight = ManagerUIMain.instance.m_screenTutorialHighlight;
        switch (m_inGameStep)
        {
            case TutorialInGameStep.Aim:
                SetWiseyBoxPosition(BoxPosition.InGame, WiseyState.Information);
                SetHighlight(false, true, true, null, Vector3.one);
                break;
            case TutorialInGameStep.Shoot:
                SetWiseyBoxPosition(BoxPosition.InGame, WiseyState.Information);
                SetHighlight(false, false, false, null, Vector3.one);
                break;
            case TutorialInGameStep.Stars:
                // The player's side shows the box and the highlight once stars are earned.
                SetWiseyBoxPosition(BoxPosition.None, WiseyState.Information);
                highlight.m_showStars = true;
                break;
            case TutorialInGameStep.UsePower:
                SetWiseyBoxPosition(BoxPosition.InGame, WiseyState.Information);
                SetHighlight(true, true, false, ManagerUIMain.instance.m_screenBarBottom.m_cardsButton.transform, new Vector3(2f, 2f, 1f));
                break;
            case TutorialInGameStep.Timer:
                SetWiseyBoxPosition(BoxPosition.InGame, WiseyState.Information);
                SetHighlight(true, false, false, ManagerUIMain.instance.m_managerHUD.m_ingameHUDBar.m_timer.transform, new Vector3(2f, 2f, 1f));
                highlight.SetupTimerTutorial(m_timerLessonTime);
                break;
            case TutorialInGameStep.Turns:
            case TutorialInGameStep.Null:
                SetWiseyBoxPosition(BoxPosition.None, WiseyState.Information);
                SetHighlight(false, false, false, null, Vector3.one);
                break;
            default:
                SetWiseyBoxPosition(BoxPosition.InGame, WiseyState.Information);
                SetHighlight(false, false, false, null, Vector3.one);
                break;
        }
    }

    /// <summary>
    /// The menu's guidance for the menu step: the box and the highlight on the button to press.
    /// </summary>
    private void ShowMenuGuidance()
    {
        switch (GetCurMenuStep())
        {
            case TutorialMenuStep.Packs:
                SetWiseyBoxPosition(BoxPosition.JoinMultiplayer, WiseyState.Information);
                SetHighlight(true, true, false, ManagerUIMain.instance.m_screenStartButtonShop.m_button.transform, new Vector3(5f, 1.5f, 1f));
                break;
            case TutorialMenuStep.Profile:
                SetWiseyBoxPosition(BoxPosition.JoinMultiplayer, WiseyState.Information);
                break;
            case TutorialMenuStep.PVP:
                SetWiseyBoxPosition(BoxPosition.PVP, WiseyState.Information);
                SetHighlight(true, true, false, ManagerUIMain.instance.m_screenStartPvp.m_button.transform, new Vector3(3.6f, 1.5f, 1f));
                break;
            case TutorialMenuStep.Cards:
                SetWiseyBoxPosition(BoxPosition.LevelUp, WiseyState.Information);
                SetHighlight(true, true, false, ManagerUIMain.instance.m_screenBarBottom.m_cardsButton.transform, new Vector3(2f, 2f, 1f));
                break;
        }
    }

    /// <summary>
    /// Sets what the highlight layer draws (the dark highlight around follow, the hand, the swipe
    /// arrows) and shows the layer only while it draws something.
    /// </summary>
    private void SetHighlight(bool showHighlight, bool showHand, bool showSwipe, Transform follow, Vector3 scale)
    {
        ScreenTutorialHighlight highlight = ManagerUIMain.instance.m_screenTutorialHighlight;
        highlight.m_showHighlight = showHighlight;
        highlight.m_showHand = showHand;
        highlight.m_showSwipeArrow = showSwipe;
        highlight.m_showArrow = false;
        highlight.m_showPings = false;
        highlight.m_showStars = false;
        highlight.m_showExitTimerTutorial = false;
        highlight.m_timerTutorial = -1f;
        highlight.m_highlight.follow = follow;
        highlight.m_highlight.scale = scale;
        highlight.m_hand.follow = follow;
        bool visible = showHighlight || showHand || showSwipe;
        if (visible && !highlight.isActiveAndEnabled)
        {
            highlight.SetVisible(true, false, true);
            highlight.Ping();
        }
        else if (!visible && highlight.isActiveAndEnabled)
        {
            highlight.SetVisible(false);
        }
    }

    #endregion
}
