using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The match (Base scene singleton). SetGameMode sets up a match of a mode on a stage: the stage's
/// world scene and level (ManagerScenes, MapLoader), the players and, online, the match asked of the
/// server (ManagerNetwork). The turns start once the level is in, the opponent is known and the
/// versus/intro has handed the UI over to the match HUD. A round gives every player one turn; a turn
/// ends when the player's shot or power has settled on the board, or when its time runs out; the
/// board refills between turns. The match ends after a round in which a player lost all his energy,
/// after m_maxRounds rounds, or when the opponent quits; the results go to
/// ManagerUIMain.m_lastMatchResults and the after-match screens. It also keeps the powers, the item
/// prefabs and the board helpers the entities call. Prefabs no scene assigns come from
/// Resources/Prefabs/&lt;name&gt;.
/// </summary>
public class ManagerGame : MonoBehaviour
{
    public static ManagerGame instance = null;

    /// <summary>
    /// Rounds of a match: each player has at most this many turns (the HUD counts 10 moves).
    /// </summary>
    public const int m_maxRounds = ControlPlayer.m_maxMoves;
    private const float m_roundAnnounceSeconds = 1.5f;
    private const float m_playerAnnounceSeconds = 1.0f;
    private const float m_gameOverSeconds = 2.0f;
    /// <summary>
    /// Extra time on an expired turn while the local player's action waits for the server's ack
    /// (3 tries of 3 s), and for a remote opponent's action still on its way.
    /// </summary>
    private const float m_ackGraceSeconds = 10f;
    private const string m_prefabsPath = "Prefabs/";
    /// <summary>
    /// Cell of a scale 1 board (ControlBoard.BoardPosToWorldPos); targets are scaled from it.
    /// </summary>
    private const float m_baseCellSize = 3.333333f;

    private static readonly Type[] m_powerTypes = {
        typeof(PowerBurnColor), typeof(PowerEarthquake), typeof(PowerBurnChain), typeof(PowerVolcanoShuffle), typeof(PowerSmokeColor),
        typeof(PowerFreezeColor), typeof(PowerFlipBoard), typeof(PowerWindsHealing), typeof(PowerFreezeChain), typeof(PowerBlizzard),
        typeof(PowerCycleChainColors), typeof(PowerCycleBoardColors), typeof(PowerSwap), typeof(PowerWarpHole), typeof(PowerRainbow) };

    /// <summary>
    /// Plume a killed target sends to the score bar (ManagerInGameHUD.CreateTargetPlumeFX).
    /// </summary>
    public Transform m_targetPlumePrefab;

    [NonSerialized] public GameMode m_gameMode = GameMode.Singleplayer;
    [NonSerialized] public GameState m_gameState = GameState.None;
    [NonSerialized] public UnlockableStage m_stageSelected;
    [NonSerialized] public ManagerInGameHUD m_managerHUD;
    [NonSerialized] public ControlBoard m_board;
    /// <summary>
    /// The players of the match: the local human (index 0) and his opponent (index 1), if any.
    /// </summary>
    [NonSerialized] public ControlPlayer[] m_players;
    [NonSerialized] public ControlPlayer m_singlePlayer;
    [NonSerialized] public ControlPlayerComputer m_playerComputer;
    [NonSerialized] public List<ActionPower> m_powers = new List<ActionPower>();
    [NonSerialized] public int m_currPlayerIndex;
    /// <summary>
    /// Turns played in the match so far, counting both players (effects record it).
    /// </summary>
    [NonSerialized] public int m_playerTurnCounter;
    /// <summary>
    /// The round being played, from 1.
    /// </summary>
    [NonSerialized] public int m_currRound;
    /// <summary>
    /// Seconds left in the current turn.
    /// </summary>
    [NonSerialized] public float m_turnTimeout;
    /// <summary>
    /// Lets the board refill its empty places (ControlBoard's WaitToFall state).
    /// </summary>
    [NonSerialized] public bool m_isBoardReadyToFall;
    /// <summary>
    /// Set when the local player forfeits (DialogInGameChat); ManagerUIMain shows the forfeit results.
    /// </summary>
    [NonSerialized] public bool m_playerLeaveMatch;

    private ControlPlayerNetwork m_playerNetwork;
    private ManagerNetwork.PlayerNetworkStatus m_status;
    private ControlTarget m_targetPrefab;
    private ControlBoard m_ownBoard;
    private UIRoundAnnounce m_roundAnnounce;
    private readonly Dictionary<Item, GameObject> m_itemPrefabs = new Dictionary<Item, GameObject>();
    private int m_matchSerial;
    private bool m_matchActive;
    private bool m_levelLoaded;
    private bool m_boardBuilt;
    private bool m_onlineReady;
    private bool m_seenInGame;
    private bool m_uiBlocked;
    private bool m_turnStartPending;
    private bool m_simKeepPlaying;
    private bool m_simIsShot;
    private bool m_powerTimeAdded;
    private bool m_opponentQuit;
    private bool m_resultsSent;
    private float m_stateTimer;
    private int m_firstPlayerIndex;
    private int m_turnsInRound;
    private float m_fadeAmount;
    private float m_fadeDuration;
    private float m_fadeTimer;

    private void Awake()
    {
        instance = this;
        m_singlePlayer = CreatePlayer<ControlPlayerHuman>("PlayerHuman");
        m_playerComputer = CreatePlayer<ControlPlayerComputer>("PlayerComputer");
        m_playerNetwork = CreatePlayer<ControlPlayerNetwork>("PlayerNetwork");
        PrepareComputer(m_playerComputer);
        m_players = new ControlPlayer[] { m_singlePlayer };
        foreach (ArcherModel model in Enum.GetValues(typeof(ArcherModel)))
        {
            LoadArcher(model);
        }
        foreach (Type type in m_powerTypes)
        {
            ActionPower power = (ActionPower)Instantiate(Resources.Load(m_prefabsPath + "Powers/" + type.Name, type), transform);
            power.name = type.Name;
            power.gameObject.SetActive(false);
            m_powers.Add(power);
        }
        if (m_targetPlumePrefab == null)
        {
            m_targetPlumePrefab = Resources.Load<Transform>(m_prefabsPath + "TargetPlume");
        }
    }

    private void Start()
    {
        FindHUD();
        if (ManagerNetwork.instance != null && ManagerNetwork.instance.m_player == null)
        {
            ManagerNetwork.instance.m_player = m_singlePlayer;
        }
    }

    private T CreatePlayer<T>(string name) where T : ControlPlayer
    {
        T player = Instantiate(Resources.Load<T>(m_prefabsPath + name), transform);
        player.name = name;
        // A player's run-time references (opponent, armed power, warp hole, block) start unset: drop what the
        // prefab's placeholder filled in.
        foreach (Component held in new Component[] { player.m_opponentPlayer, player.m_currPowerAction, player.m_playerWarp, player.m_playerBlock })
        {
            if (held != null) DestroyImmediate(held.gameObject);
        }
        player.m_opponentPlayer = null;
        player.m_currPowerAction = null;
        player.m_playerWarp = null;
        player.m_playerBlock = null;
        player.m_playerNetworkStatus = null;
        player.gameObject.SetActive(false);
        return player;
    }

    /// <summary>
    /// Preloads the archer prefab of a model (Resources "Archers/&lt;model&gt;", as ControlPlayer and the
    /// versus load it) as its own kind of archer: Bo and Kikki, Paws, Muu, the mangos; Paco is plain.
    /// </summary>
    private static void LoadArcher(ArcherModel model)
    {
        Type type = model == ArcherModel.BoAndKikki ? typeof(ControlArcherBoAndKikki) : model == ArcherModel.Enemy01_Paws ? typeof(ControlArcherPaws)
            : model == ArcherModel.Boss02_Muu ? typeof(ControlArcherMuu) : model == ArcherModel.Boss01_Paco ? typeof(ControlArcher) : typeof(ControlArcherMango);
        Resources.Load("Archers/" + model, type);
    }

    /// <summary>
    /// The computer needs its two AIs (ComputerAI, MuuAI) and its aim curves.
    /// </summary>
    private static void PrepareComputer(ControlPlayerComputer computer)
    {
        if (computer.m_aiCollection == null || computer.m_aiCollection.Length < 2)
        {
            computer.m_aiCollection = new ComputerAI[] { computer.gameObject.AddComponent<ComputerAI>(), computer.gameObject.AddComponent<MuuAI>() };
        }
        foreach (ComputerAI ai in computer.m_aiCollection)
        {
            ai.enabled = false;
        }
        AnimationCurve linear = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        if (computer.m_bossAimCurve == null || computer.m_bossAimCurve.length == 0)
        {
            computer.m_bossAimCurve = linear;
        }
        if (computer.m_fastAimCurves == null || computer.m_fastAimCurves.Length == 0)
        {
            computer.m_fastAimCurves = new AnimationCurve[] { linear };
        }
        if (computer.m_slowAimCurves == null || computer.m_slowAimCurves.Length == 0)
        {
            computer.m_slowAimCurves = new AnimationCurve[] { linear };
        }
    }

    private void FindHUD()
    {
        if (m_managerHUD == null)
        {
            m_managerHUD = ManagerUIMain.instance != null ? ManagerUIMain.instance.m_managerHUD : FindObjectOfType<ManagerInGameHUD>();
        }
    }

    #region Match setup

    /// <summary>
    /// Starts a match of the mode on the stage: loads the stage's world and level, sets up the players
    /// (the stage's boss or the computer when it is known here) and, online, asks the server for the
    /// match. An online match needs a stage; without one the ranked stage is played.
    /// </summary>
    public void SetGameMode(GameMode mode, UnlockableStage stage = null)
    {
        if (m_matchActive)
        {
            LeaveMatch(true);
        }
        FindHUD();
        if (mode == GameMode.OnlineMultiplayer && stage == null)
        {
            stage = PlayerProfile.gameData.progress.GetStage(StageType.Ranked);
        }
        m_gameMode = mode;
        m_stageSelected = stage;
        m_matchSerial++;
        m_matchActive = true;
        m_levelLoaded = m_boardBuilt = m_onlineReady = m_seenInGame = m_resultsSent = m_opponentQuit = false;
        m_playerLeaveMatch = false;
        m_status = null;
        m_gameState = GameState.None;
        m_currRound = m_playerTurnCounter = m_currPlayerIndex = m_firstPlayerIndex = 0;
        m_isBoardReadyToFall = false;
        m_turnTimeout = g_Globals.m_roundSeconds;
        foreach (ActionPower power in m_powers)
        {
            power.InitCooldown();
        }
        Console.Log("ManagerGame: " + mode + " match on stage " + (stage != null ? stage.m_id : "none"));

        // The opponent is set up now when it is known here; online, the server's answer sets it (again).
        if (mode == GameMode.Multiplayer || (mode == GameMode.OnlineMultiplayer && IsComputerStage(stage)))
        {
            SetupComputer(stage != null ? stage.GetStageBossType() : ComputerEnemyType.Player, -1f, -1);
            PreparePlayers(m_playerComputer);
        }
        else
        {
            // Online, the network player stands for the opponent until the server's answer sets the real one,
            // so the HUD that InGame starts has both players.
            PreparePlayers(mode == GameMode.OnlineMultiplayer ? m_playerNetwork : null);
        }

        if (mode == GameMode.OnlineMultiplayer && stage == null)
        {
            OnMatchFailed(m_matchSerial, "no stage for an online match");
        }
        else if (mode == GameMode.OnlineMultiplayer)
        {
            int serial = m_matchSerial;
            ManagerNetwork.instance.m_player = m_singlePlayer;
            ManagerNetwork.instance.StartOnlineMatch(stage, PlayerProfile.gameData.info.selCardIds,
                status => OnOnlineMatchReady(serial, status), code => OnMatchFailed(serial, "online match not started: " + code));
        }
        LoadLevel(stage);
    }

    /// <summary>
    /// Training, Regular and boss stages (the event challenges: the HUD and the results show the boss) are
    /// played against their boss, run on this device; a boss without an AI of his own (Baba ... Nuru: the Cups)
    /// is the server's opponent, set up from its answer as in a Qualifier.
    /// </summary>
    private static bool IsComputerStage(UnlockableStage stage)
    {
        return stage != null && (stage.IsTrainingStage() || stage.m_type == StageType.Regular || stage.IsBossStage()) && HasOwnAI(stage.GetStageBossType());
    }

    /// <summary>The bosses up to Muu have an AI of their own (ControlPlayerComputer.SetEnemyType).</summary>
    private static bool HasOwnAI(ComputerEnemyType enemy)
    {
        return enemy <= ComputerEnemyType.Muu;
    }

    private void LoadLevel(UnlockableStage stage)
    {
        int serial = m_matchSerial;
        int world = stage != null ? stage.m_world : MapLoader.GetWorldNumber();
        int level = stage != null ? stage.m_level : MapLoader.GetLevelNumber();
        if (ManagerScenes.instance != null)
        {
            ManagerScenes.instance.LoadGameLevel(world, level, ok =>
            {
                if (ok && serial == m_matchSerial)
                {
                    m_levelLoaded = true;
                }
                else if (!ok)
                {
                    OnMatchFailed(serial, "level W" + world + " L" + level + " not loaded");
                }
            });
        }
        else if (MapLoader.SelectLevel(world, level))
        {
            m_levelLoaded = true;
        }
        else
        {
            OnMatchFailed(serial, "level W" + world + " L" + level + " not found");
        }
    }

    /// <summary>
    /// The world scene of the selected level is in (whoever asked for it).
    /// </summary>
    private static bool IsWorldSceneLoaded()
    {
        string world = "World_" + Mathf.Max(1, MapLoader.GetWorldNumber()).ToString("D2");
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            Scene scene = SceneManager.GetSceneAt(i);
            if (scene.isLoaded && scene.path.Contains(world))
            {
                return true;
            }
        }
        return false;
    }

    private void OnOnlineMatchReady(int serial, ManagerNetwork.PlayerNetworkStatus status)
    {
        if (serial != m_matchSerial || !m_matchActive)
        {
            return;
        }
        m_status = status;
        m_onlineReady = true;
        m_firstPlayerIndex = status.m_opponentStarts ? 1 : 0;
        if (status.m_isComputer)
        {
            SetupComputer(IsComputerStage(m_stageSelected) ? m_stageSelected.GetStageBossType() : ComputerEnemyType.Player, status.m_difficulty, status.m_opponentColor);
            PreparePlayers(m_playerComputer);
        }
        else
        {
            m_playerNetwork.m_archerModel = ArcherModel.BoAndKikki;
            m_playerNetwork.SetArcherColor(status.m_opponentColor);
            PreparePlayers(m_playerNetwork);
        }
    }

    /// <summary>
    /// The match can't be played: the error is shown and the menu comes back (on the next frame, so a
    /// caller that goes on to show the versus is left too).
    /// </summary>
    private void OnMatchFailed(int serial, string reason)
    {
        if (serial != m_matchSerial || !m_matchActive)
        {
            return;
        }
        Console.LogError("ManagerGame: " + reason);
        ExecDelayed(0f, () =>
        {
            if (serial != m_matchSerial || !m_matchActive)
            {
                return;
            }
            LeaveMatch(true, true);
            ManagerUIMain.instance.ShowDialogGeneric(DialogType.Information, Localization.Get("ErrorDialog_Connection_Title"), Localization.Get("ErrorDialog_Connection_Msg"));
        });
    }

    /// <summary>
    /// Sets the computer up as the enemy (bosses without an AI of their own play as the Bo and Kikki
    /// computer); a computer standing in for a player gets its difficulty (-1: the AI's own) and
    /// colour (-1: random) and its chat.
    /// </summary>
    private void SetupComputer(ComputerEnemyType enemy, float difficulty, int archerColor)
    {
        if (!HasOwnAI(enemy))
        {
            Console.LogWarning("ManagerGame: no AI for " + enemy + ", the computer plays as a player");
            enemy = ComputerEnemyType.Player;
        }
        foreach (ComputerAI ai in m_playerComputer.m_aiCollection)
        {
            ai.enabled = false;
        }
        m_playerComputer.SetEnemyType(enemy);
        if (enemy == ComputerEnemyType.Player)
        {
            m_playerComputer.SetDifficultyLevel(difficulty >= 0f ? difficulty : m_playerComputer.m_ai.m_difficultyLevel);
            m_playerComputer.SetArcherColor(archerColor >= 0 ? archerColor : UnityEngine.Random.Range(0, Enum.GetValues(typeof(ArcherColor)).Length));
        }
    }

    /// <summary>
    /// Makes the human player 0 and the opponent (if any) player 1, with new scores linked to each
    /// other and new archers; the other player objects are put away.
    /// </summary>
    private void PreparePlayers(ControlPlayer opponent)
    {
        foreach (ControlPlayer player in new ControlPlayer[] { m_singlePlayer, m_playerComputer, m_playerNetwork })
        {
            player.DestroyArcher();
            player.gameObject.SetActive(player == m_singlePlayer || player == opponent);
        }
        m_players = opponent != null ? new ControlPlayer[] { m_singlePlayer, opponent } : new ControlPlayer[] { m_singlePlayer };
        m_currPlayerIndex = 0;
        m_singlePlayer.m_archerModel = ArcherModel.BoAndKikki;
        m_singlePlayer.SetArcherColor(PlayerProfile.gameData.info.gameColor);
        m_singlePlayer.m_name = PlayerProfile.gameData.info.gameName;
        m_singlePlayer.InitPlayer(0, opponent);
        if (opponent != null)
        {
            opponent.m_name = m_status != null ? m_status.m_opponentName : opponent.m_archerModel.ToString();
            opponent.InitPlayer(1, m_singlePlayer);
            m_singlePlayer.m_score.LinkOpponentScore(opponent.m_score);
            opponent.m_score.LinkOpponentScore(m_singlePlayer.m_score);
        }
    }

    /// <summary>
    /// Builds the selected level's board (with the online match's shared seed and the stage's board
    /// options) and lets it fall in. A world scene may carry the board; otherwise it is made here.
    /// </summary>
    private void BuildMatchBoard()
    {
        m_boardBuilt = true;
        m_board = FindObjectOfType<ControlBoard>();
        if (m_board == null)
        {
            m_board = m_ownBoard != null ? m_ownBoard : (m_ownBoard = CreateBoard());
        }
        if (m_status != null)
        {
            ControlTarget.SetRandomSeed(m_status.m_seed);
        }
        UnlockableStage stage = m_stageSelected;
        ControlTarget.SetStickers(stage != null && stage.m_modes.Contains(StageMode.Stickers));
        ControlTarget.SetStones(stage != null && stage.m_modes.Contains(StageMode.Stones));
        ControlTarget.SetFlower(stage != null && stage.m_modes.Contains(StageMode.Flowers));
        if (!MapLoader.BuildBoard(m_board, GetTargetPrefab()))
        {
            OnMatchFailed(m_matchSerial, "board not built");
            return;
        }
        if (stage != null && !stage.m_modes.Contains(StageMode.Items))
        {
            ControlTarget.SetItems(new Item[0]);
        }
        m_board.Init();
        m_board.StartBoardFall();
    }

    private ControlBoard CreateBoard()
    {
        GameObject root = new GameObject("Board");
        ControlBoard board = root.AddComponent<ControlBoard>();
        board.m_allTargetsPivot = new GameObject("TargetsPivot").transform;
        board.m_allTargetsPivot.SetParent(root.transform, false);
        board.m_boardTop = CreateLimit(root, "BoardTop", WallType.Normal, g_Globals.m_layerWallTop, new Vector3(40f, 2f, 1f));
        board.m_boardBottom = CreateLimit(root, "BoardBottom", WallType.LimitsBottom, g_Globals.m_layerWallBottom, new Vector3(40f, 2f, 1f));
        board.m_boardLeft = CreateLimit(root, "BoardLeft", WallType.LimitsSide, g_Globals.m_layerWall, new Vector3(2f, 80f, 1f));
        board.m_boardRight = CreateLimit(root, "BoardRight", WallType.LimitsSide, g_Globals.m_layerWall, new Vector3(2f, 80f, 1f));
        board.m_rotationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        board.m_movementCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        // The colour cycling runs while the curve is above 0, so it rises and comes back.
        board.m_cycleCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
        return board;
    }

    /// <summary>
    /// A limit of the board: a wall the arrows bounce off (or stop at, at the bottom).
    /// </summary>
    private static Collider2D CreateLimit(GameObject root, string name, WallType type, int layer, Vector3 size)
    {
        GameObject limit = new GameObject(name);
        limit.layer = layer;
        limit.transform.SetParent(root.transform, false);
        limit.transform.localScale = size;
        ControlWall wall = limit.AddComponent<ControlWall>();
        wall.m_type = type;
        wall.m_visual = new GameObject("Visual").transform;
        wall.m_visual.SetParent(limit.transform, false);
        wall.m_visual.gameObject.AddComponent<MeshRenderer>();
        return limit.AddComponent<PolygonCollider2D>();
    }

    /// <summary>
    /// The target every board cell is made from: on the targets' layer, its collider one cell wide.
    /// </summary>
    private ControlTarget GetTargetPrefab()
    {
        if (m_targetPrefab == null)
        {
            m_targetPrefab = Resources.Load<ControlTarget>(m_prefabsPath + "Target");
            m_targetPrefab.gameObject.layer = g_Globals.m_layerTarget;
            PolygonCollider2D shape = m_targetPrefab.GetComponent<PolygonCollider2D>();
            if (shape == null)
            {
                shape = m_targetPrefab.gameObject.AddComponent<PolygonCollider2D>();
            }
            shape.points = CellShape();
        }
        return m_targetPrefab;
    }

    private static Vector2[] CellShape()
    {
        float h = m_baseCellSize * 0.5f * 0.95f;
        return new Vector2[] { new Vector2(-h, -h), new Vector2(h, -h), new Vector2(h, h), new Vector2(-h, h) };
    }

    #endregion

    #region Turns

    private void Update()
    {
        float dt = Time.deltaTime;
        if (!TimeBasedBase.IsPaused())
        {
            TimeBasedBase.UpdateTimer(dt);
        }
        if (m_fadeTimer > 0f)
        {
            m_fadeTimer -= dt;
            UIBlurFX.blitFX = Mathf.Max(UIBlurFX.blitFX, m_fadeAmount * Mathf.Clamp01(m_fadeTimer / m_fadeDuration));
        }
        if (!m_matchActive || ManagerUIMain.instance == null)
        {
            return;
        }

        // The match is over once the UI has left it (results done, versus closed...).
        UIState uiState = ManagerUIMain.instance.GetCurrUIState();
        if (uiState == UIState.InGame)
        {
            m_seenInGame = true;
        }
        else if (m_seenInGame && uiState != UIState.PointsCounter)
        {
            LeaveMatch(true);
            return;
        }
        if (m_playerLeaveMatch && m_gameState != GameState.GameOver)
        {
            ForfeitMatch();
            return;
        }
        if (!m_levelLoaded && IsWorldSceneLoaded())
        {
            m_levelLoaded = true;
        }
        if (!m_boardBuilt && m_levelLoaded && (m_gameMode != GameMode.OnlineMultiplayer || m_onlineReady))
        {
            BuildMatchBoard();
        }
        if (m_onlineReady && ManagerNetwork.instance.m_opponentHasQuit && m_gameState != GameState.None && m_gameState != GameState.GameOver)
        {
            EndMatch(true);
        }

        m_stateTimer -= dt;
        switch (m_gameState)
        {
            case GameState.None:
                // The versus/intro is over once the UI is in the match with the versus screen gone.
                if (m_boardBuilt && m_board != null && ControlBoard.IsBoardResolved(false) && uiState == UIState.InGame
                    && !ManagerUIMain.instance.m_screenVersus.IsVisible() && (m_gameMode != GameMode.OnlineMultiplayer || m_onlineReady))
                {
                    BeginMatch();
                }
                break;
            case GameState.RoundAnnounce:
                if (m_stateTimer <= 0f)
                {
                    if (m_roundAnnounce != null)
                    {
                        m_roundAnnounce.Hide();
                    }
                    if (IsMatchOver())
                    {
                        EndMatch(false);
                    }
                    else
                    {
                        EnterPlayerAnnounce(m_firstPlayerIndex);
                    }
                }
                break;
            case GameState.PlayerAnnounce:
                if (m_stateTimer <= 0f)
                {
                    PrepareTurn();
                }
                break;
            case GameState.PlayerTurn:
                UpdateTurnTimer(dt);
                break;
            case GameState.WaitSimulation:
                UpdateSimulation();
                break;
            case GameState.Wait:
                if (ControlBoard.IsBoardResolved(false))
                {
                    if (m_turnStartPending)
                    {
                        BeginPlayerTurn();
                    }
                    else
                    {
                        FinishTurn();
                    }
                }
                break;
            case GameState.GameOver:
                if (m_stateTimer <= 0f && !m_resultsSent)
                {
                    HandOverResults();
                }
                break;
        }

        if (m_managerHUD.isActiveAndEnabled && m_gameState != GameState.None && m_gameState != GameState.GameOver)
        {
            bool timing = m_gameState == GameState.PlayerTurn || m_gameState == GameState.WaitSimulation;
            m_managerHUD.SetTimerLabel(GetCurrPlayer(), timing ? Mathf.Max(0f, m_turnTimeout) : -1f);
        }
    }

    public ControlPlayer GetCurrPlayer()
    {
        return m_players.Length > 0 ? m_players[m_currPlayerIndex] : m_singlePlayer;
    }

    private void BeginMatch()
    {
        Console.Log("ManagerGame: match begins, first player " + m_firstPlayerIndex);
        if (m_roundAnnounce == null)
        {
            m_roundAnnounce = FindObjectOfType<UIRoundAnnounce>();
        }
        foreach (ControlPlayer player in m_players)
        {
            player.SetPlayerVisibility(true);
            player.BlockPlayer();
        }
        m_currRound = 0;
        m_playerTurnCounter = 0;
        EnterRoundAnnounce();
    }

    private void EnterRoundAnnounce()
    {
        m_currRound++;
        m_turnsInRound = 0;
        m_currPlayerIndex = m_firstPlayerIndex;
        m_gameState = GameState.RoundAnnounce;
        m_stateTimer = m_roundAnnounceSeconds;
        if (!IsMatchOver())
        {
            foreach (ControlPlayer player in m_players)
            {
                player.UpdateAllPowersCooldowns();
            }
            if (m_roundAnnounce != null)
            {
                m_roundAnnounce.Show(m_currRound);
            }
        }
    }

    private void EnterPlayerAnnounce(int playerIndex)
    {
        m_currPlayerIndex = playerIndex;
        m_gameState = GameState.PlayerAnnounce;
        m_stateTimer = m_playerAnnounceSeconds;
        m_managerHUD.PlayerAnnounce(GetCurrPlayer());
    }

    /// <summary>
    /// A new turn: the board effects of the player's earlier turns end, a flip he made turns back and
    /// a rotating board turns; the board settles (and refills) before he plays.
    /// </summary>
    private void PrepareTurn()
    {
        ControlPlayer curr = GetCurrPlayer();
        m_playerTurnCounter++;
        curr.m_currTurnCounter = m_playerTurnCounter;
        int rotatedTurn;
        if (m_board.IsRotated(out rotatedTurn) && m_board.m_rotatedByPlayer == curr && rotatedTurn < m_playerTurnCounter)
        {
            m_board.ResetRotation();
        }
        if (m_board.NeedToPrepareBoard(m_playerTurnCounter))
        {
            m_board.PrepareBoard(m_playerTurnCounter);
        }
        m_isBoardReadyToFall = true;
        m_turnStartPending = true;
        m_gameState = GameState.Wait;
        if (m_board.RemoveTargetEffects(curr, m_playerTurnCounter))
        {
            m_managerHUD.UpdateScoreBars();
        }
    }

    private void BeginPlayerTurn()
    {
        ControlPlayer curr = GetCurrPlayer();
        m_turnStartPending = false;
        m_isBoardReadyToFall = false;
        m_turnTimeout = g_Globals.m_roundSeconds;
        m_powerTimeAdded = false;
        foreach (ControlPlayer player in m_players)
        {
            if (player != curr)
            {
                player.BlockPlayer();
            }
        }
        m_gameState = GameState.PlayerTurn;
        TimeBasedBase.SetTimerPause(false);
        curr.ResetMove();
        curr.StartTurn();
        if (m_uiBlocked && curr == m_singlePlayer)
        {
            curr.BlockInput(true);
        }
        if (g_Globals.m_comboHelpEnabled && curr == m_singlePlayer)
        {
            m_board.ActivateComboHelp();
        }
    }

    /// <summary>
    /// The turn's time runs out: an action still waiting for the server (or a remote opponent's action
    /// on its way) gets some more time, otherwise the turn is lost.
    /// </summary>
    private void UpdateTurnTimer(float dt)
    {
        ControlPlayer curr = GetCurrPlayer();
        if (!(m_uiBlocked && ManagerTutorial.instance.IsTutorialOn()))
        {
            m_turnTimeout -= dt;
        }
        if (m_turnTimeout > 0f)
        {
            return;
        }
        bool waiting = curr.m_arrowStatus == ArrowStatus.WaitShootAck || curr.m_arrowStatus == ArrowStatus.Shooting
            || (curr == m_playerNetwork && m_onlineReady);
        if (waiting && m_turnTimeout > -m_ackGraceSeconds)
        {
            return;
        }
        Console.Log("ManagerGame: turn " + m_playerTurnCounter + " timed out");
        EndTurn();
        CancelPower(curr);
        curr.StopPlayer();
        if (curr == m_singlePlayer)
        {
            ManagerUIMain.instance.HideCardSelector(false);
            m_managerHUD.CreateFeedbackPlumeFX(FeedbackPlumeType.TimeOut);
        }
    }

    /// <summary>
    /// The player shot or used a power (ControlPlayer): after time seconds, once the board has
    /// resolved, he plays again when he has an arrow left (keepPlaying), otherwise his turn ends.
    /// </summary>
    public void WaitSimulation(bool keepPlaying, bool isShot, float time)
    {
        if (!m_matchActive || m_gameState == GameState.GameOver || m_gameState == GameState.None)
        {
            return;
        }
        if (!isShot && GetCurrPlayer().m_currPowerAction != null)
        {
            Console.Log("ManagerGame: " + GetCurrPlayer().m_name + " used " + GetCurrPlayer().m_currPowerAction.GetCode() + " on board " + BoardText());
        }
        m_simKeepPlaying = keepPlaying;
        m_simIsShot = isShot;
        m_stateTimer = time;
        m_gameState = GameState.WaitSimulation;
    }

    private void UpdateSimulation()
    {
        if (m_stateTimer > 0f || !ControlBoard.IsBoardResolved(true) || ControlItem.m_droppedItems.Count > 0)
        {
            return;
        }
        ControlPlayer curr = GetCurrPlayer();
        if (!m_simIsShot)
        {
            // The power has had its effect: it is put away, so the next touch aims again.
            Console.Log("ManagerGame: the power leaves board " + BoardText());
            CancelPower(curr);
            curr.FinishCardAnimation();
        }
        if (m_simKeepPlaying && curr.KeepPlaying())
        {
            m_turnTimeout = g_Globals.m_roundSeconds;
            curr.StartTurn();
            if (m_uiBlocked && curr == m_singlePlayer)
            {
                curr.BlockInput(true);
            }
            m_gameState = GameState.PlayerTurn;
            return;
        }
        EndTurn();
        if (m_simIsShot && curr == m_singlePlayer)
        {
            ShotFeedback(curr.m_score.GetCurrRoundPoints());
        }
    }

    /// <summary>
    /// Feedback on the local player's shot: none scored, or how good it was for the board's size.
    /// </summary>
    private void ShotFeedback(int points)
    {
        if (points <= 0)
        {
            m_managerHUD.CreateFeedbackPlumeFX(FeedbackPlumeType.BadNoPoints);
            return;
        }
        float quality = ComputerAI.GetScoreQuality(points);
        if (quality >= 0.5f)
        {
            m_managerHUD.CreateFeedbackPlumeFX(quality >= 2f ? FeedbackPlumeType.Good4 : quality >= 1.5f ? FeedbackPlumeType.Good3
                : quality >= 1f ? FeedbackPlumeType.Good2 : FeedbackPlumeType.Good1);
        }
    }

    /// <summary>
    /// The turn is over (logged with the scores, first player's first, and the board): the board refills, then FinishTurn.
    /// </summary>
    private void EndTurn()
    {
        if (m_players.Length > 1)
        {
            ControlPlayer first = m_players[m_firstPlayerIndex];
            Console.Log("ManagerGame: turn " + m_playerTurnCounter + " over, " + first.m_name + " " + first.m_score.m_scoreGems + ", "
                + first.m_opponentPlayer.m_name + " " + first.m_opponentPlayer.m_score.m_scoreGems + ", board " + BoardText());
        }
        m_isBoardReadyToFall = true;
        m_turnStartPending = false;
        m_gameState = GameState.Wait;
    }

    /// <summary>
    /// The board has settled after a turn: the next player's turn, or at the end of the round the
    /// points are committed and the emptied colours go. The HUD is told last, after the match moved on.
    /// </summary>
    private void FinishTurn()
    {
        ControlPlayer curr = GetCurrPlayer();
        m_isBoardReadyToFall = false;
        curr.BlockPlayer();
        m_turnsInRound++;
        bool roundOver = m_turnsInRound >= m_players.Length;
        if (roundOver && m_players.Length > 1)
        {
            foreach (ControlPlayer player in m_players)
            {
                player.m_score.EndRound();
            }
        }
        if (roundOver)
        {
            EnterRoundAnnounce();
        }
        else
        {
            EnterPlayerAnnounce((m_currPlayerIndex + 1) % m_players.Length);
        }
        if (m_players.Length > 1)
        {
            m_managerHUD.TogglePlayerCheckIcon(curr, true);
            if (roundOver)
            {
                foreach (ControlPlayer player in m_players)
                {
                    if (player.m_score.GetDeadColors() >= Gem.m_numRegularColorTypes - 1)
                    {
                        m_managerHUD.SetPortraitDesperate(player);
                    }
                }
                m_managerHUD.EndRoundVisualUpdate();
                m_managerHUD.UpdatePlayerCheckIcons();
            }
        }
    }

    private bool IsMatchOver()
    {
        if (m_currRound > m_maxRounds)
        {
            return true;
        }
        if (m_players.Length > 1)
        {
            foreach (ControlPlayer player in m_players)
            {
                if (!player.m_score.IsAlive())
                {
                    return true;
                }
            }
        }
        return false;
    }

    private void CancelPower(ControlPlayer player)
    {
        if (player.m_currPowerAction != null)
        {
            player.m_currPowerAction.ResetAction();
            player.m_currPowerAction.gameObject.SetActive(false);
            player.m_currPowerAction = null;
            m_managerHUD.CancelPowerLabel();
        }
    }

    /// <summary>
    /// Arms (or with None drops) a power: the local player's from the card selector, or shows the
    /// power the opponent picked. Arming shows the card on the HUD and gives the turn the game's extra power seconds once.
    /// </summary>
    public void SetPlayerPowerMode(PowerType type)
    {
        ControlPlayer curr = GetCurrPlayer();
        if (curr is ControlPlayerNetwork)
        {
            if (type == PowerType.None)
            {
                m_managerHUD.CancelPowerLabel();
            }
            else
            {
                m_managerHUD.SetPowerLabel(curr, GetPower(type), true);
            }
            return;
        }
        if (type != PowerType.None)
        {
            // The powers are shared: the computer's AI leaves the taps it chose in each power it weighed, which would
            // take the place of the player's own.
            GetPower(type).ResetAction();
        }
        ((ControlPlayerHuman)m_singlePlayer).ActivatePowerMode(type);
        if (type != PowerType.None)
        {
            // The armed card shows on the HUD (with its instruction) until it is used or dropped.
            m_managerHUD.SetPowerLabel(m_singlePlayer, GetPower(type), false);
        }
        if (type != PowerType.None && !m_powerTimeAdded && m_gameState == GameState.PlayerTurn && curr == m_singlePlayer)
        {
            m_powerTimeAdded = true;
            m_turnTimeout += PlayerProfile.gameData.gameVars.powerExtraSeconds;
        }
    }

    /// <summary>
    /// Blocks (a window or announce is over the match) or frees the local player's input on his turn.
    /// </summary>
    public void SetUIBlock(bool block)
    {
        m_uiBlocked = block;
        ControlPlayer human = m_singlePlayer;
        if (!m_matchActive || !human.gameObject.activeInHierarchy)
        {
            return;
        }
        if (block)
        {
            if (human.m_arrowStatus == ArrowStatus.Resting || human.m_arrowStatus == ArrowStatus.Aiming || human.m_arrowStatus == ArrowStatus.Cancelled)
            {
                human.BlockInput(true);
            }
        }
        else if (m_gameState == GameState.PlayerTurn && GetCurrPlayer() == human && !human.DonePlayerAction() && human.m_arrowStatus == ArrowStatus.Blocked)
        {
            human.BlockInput(false);
        }
    }

    #endregion

    #region End of match

    private void StopPlay()
    {
        m_gameState = GameState.GameOver;
        m_isBoardReadyToFall = true;
        foreach (ControlPlayer player in m_players)
        {
            CancelPower(player);
            player.StopPlayer();
        }
        ManagerUIMain.instance.HideCardSelector(false);
    }

    private void EndMatch(bool opponentQuit)
    {
        Console.Log("ManagerGame: match over after round " + m_currRound + (opponentQuit ? ", the opponent quit" : string.Empty));
        m_opponentQuit = opponentQuit;
        m_stateTimer = m_gameOverSeconds;
        StopPlay();
        m_managerHUD.SetTimerLabel(GetCurrPlayer(), -1f);
        if (m_players.Length > 1)
        {
            m_managerHUD.PlayerAnnounce(m_singlePlayer, true);
        }
    }

    /// <summary>
    /// The local player gave up (ManagerUIMain shows the forfeit results): the match stops and, online,
    /// the server gets the report.
    /// </summary>
    private void ForfeitMatch()
    {
        Console.Log("ManagerGame: the player left the match");
        bool report = ReportsForfeit(); // as ButtonForfeit decided, before StopPlay ends the game
        StopPlay();
        m_resultsSent = true;
        if (report)
        {
            // The server's results are shown as after any match end (without it, ButtonForfeit's loss).
            int serial = m_matchSerial;
            ManagerNetwork.instance.EndOnlineMatch(m_stageSelected, false, false, true, 0, new GameColor[0],
                results => { if (serial == m_matchSerial) { ManagerUIMain.instance.m_lastMatchResults = results; ManagerUIMain.instance.SetupGameOver(); } },
                code => { Console.LogError("ManagerGame: forfeit not reported: " + code); if (serial == m_matchSerial) ManagerUIMain.instance.SetupGameOver(); });
        }
    }

    /// <summary>True when the player's forfeit goes to the server, which ForfeitMatch waits for to show the results.</summary>
    public bool ReportsForfeit()
    {
        return m_gameMode == GameMode.OnlineMultiplayer && m_onlineReady && m_gameState != GameState.GameOver;
    }

    /// <summary>
    /// The results: a stage's from the server, else (or when it can't be reached) computed here and,
    /// for a match played here, applied to the player's data; then the after-match screens. A single
    /// player match just goes back.
    /// </summary>
    private void HandOverResults()
    {
        m_resultsSent = true;
        if (m_players.Length < 2)
        {
            Console.Log("ManagerGame: single player score " + m_singlePlayer.m_score.m_scoreGems);
            LeaveMatch(true, true);
            return;
        }
        bool isWinner;
        bool isDraw;
        GetOutcome(out isWinner, out isDraw);
        // A stage's results are the server's, which keeps the player's wins, unlocks, seeds and XP, also for a
        // stage played here against the computer (a training match); without the server they are made here.
        if (m_stageSelected != null && (m_onlineReady || m_gameMode != GameMode.OnlineMultiplayer))
        {
            GameColor[] colors = m_singlePlayer.m_score.GetEarnedStarColors();
            int serial = m_matchSerial;
            bool local = m_gameMode != GameMode.OnlineMultiplayer;
            ManagerNetwork.instance.EndOnlineMatch(m_stageSelected, isWinner, isDraw, false, colors.Length, colors,
                results => ShowResults(serial, results),
                code =>
                {
                    Console.LogError("ManagerGame: results not reported: " + code);
                    ShowResults(serial, GetLocalResults(isWinner, isDraw, local));
                });
        }
        else
        {
            ShowResults(m_matchSerial, GetLocalResults(isWinner, isDraw, true));
        }
    }

    /// <summary>
    /// The opponent quitting wins; otherwise more stars win, then more energy left; the same is a draw.
    /// </summary>
    private void GetOutcome(out bool isWinner, out bool isDraw)
    {
        GetOutcome(m_singlePlayer.m_score, m_singlePlayer.m_opponentPlayer.m_score, m_opponentQuit, out isWinner, out isDraw);
    }

    /// <summary>
    /// The end-of-match decision between the local player's score (mine) and the opponent's (theirs).
    /// </summary>
    public static void GetOutcome(PlayerScore mine, PlayerScore theirs, bool opponentQuit, out bool isWinner, out bool isDraw)
    {
        isDraw = false;
        if (opponentQuit)
        {
            isWinner = true;
            return;
        }
        int myStars = mine.GetEarnedStarsCount();
        int theirStars = theirs.GetEarnedStarsCount();
        if (myStars != theirStars)
        {
            isWinner = myStars > theirStars;
            return;
        }
        float myEnergy = mine.GetNormalizedScore();
        float theirEnergy = theirs.GetNormalizedScore();
        isDraw = Mathf.Approximately(myEnergy, theirEnergy);
        isWinner = !isDraw && myEnergy > theirEnergy;
    }

    /// <summary>
    /// Results of a match played here: a star per opponent colour emptied, the stage's seeds per star,
    /// the XP of the energy taken; a win counts for the stage, and reaching its wins unlocks what it
    /// unlocks (applied, with apply). The seeds and XP reach the pocket as ScreenEndGame counts them.
    /// </summary>
    private EndOfMatchResults GetLocalResults(bool isWinner, bool isDraw, bool apply)
    {
        UnlockableStage stage = m_stageSelected;
        PlayerScore score = m_singlePlayer.m_score;
        GameColor[] colors = score.GetEarnedStarColors();
        Rewards rewards = new Rewards(stage != null ? stage.m_seeds : 0, colors);
        string[] unlocks = new string[0];
        bool stageDone = false;
        if (stage != null)
        {
            if (apply && isWinner && !isDraw)
            {
                stage.m_curWins++;
                if (stage.m_curWins == stage.m_tgtWins)
                {
                    unlocks = stage.GetUnlocksAsList().ToArray();
                    PlayerProfile.gameData.ApplyUnlocks(ref unlocks);
                }
            }
            stageDone = stage.m_curWins >= stage.m_tgtWins;
        }
        int[] opponentEnergy = (int[])m_singlePlayer.m_opponentPlayer.m_score.GetMaxEnergy().Clone();
        EndOfMatchResults results = new EndOfMatchResults();
        results.Set(stage, rewards, unlocks, score.GetEarnedXP(), colors.Length, colors, opponentEnergy, isWinner, isDraw, stageDone, m_opponentQuit);
        if (apply)
        {
            PlayerProfile.SaveGame(true);
        }
        return results;
    }

    private void ShowResults(int serial, EndOfMatchResults results)
    {
        if (serial != m_matchSerial || !m_matchActive || m_playerLeaveMatch)
        {
            return;
        }
        ManagerUIMain.instance.m_lastMatchResults = results;
        ManagerUIMain.instance.SetupGameOver();
    }

    /// <summary>
    /// Ends the match and puts it away: the online match is left (a forfeit if it still runs, unless
    /// keepOnlineMatch), the players and powers are stopped, the board left and, with unloadLevel,
    /// the world scene unloaded; the player's data is saved. With enterMenu the UI goes back.
    /// </summary>
    public void LeaveMatch(bool unloadLevel, bool enterMenu = false, bool keepOnlineMatch = false)
    {
        bool wasActive = m_matchActive;
        m_matchActive = false;
        m_matchSerial++;
        if (m_gameMode == GameMode.OnlineMultiplayer && !keepOnlineMatch && ManagerNetwork.instance != null)
        {
            ManagerNetwork.instance.LeaveOnlineMatch();
        }
        foreach (ControlPlayer player in m_players)
        {
            if (player.m_playerWarp != null)
            {
                player.m_playerWarp.DieImmediate();
                player.m_playerWarp = null;
            }
            if (player.gameObject.activeInHierarchy)
            {
                CancelPower(player);
                player.StopPlayer();
            }
        }
        foreach (ControlPlayer player in new ControlPlayer[] { m_singlePlayer, m_playerComputer, m_playerNetwork })
        {
            player.DestroyArcher();
            player.gameObject.SetActive(false);
        }
        foreach (ActionPower power in m_powers)
        {
            power.ResetAction();
            power.gameObject.SetActive(false);
        }
        m_players = new ControlPlayer[] { m_singlePlayer };
        m_currPlayerIndex = 0;
        m_gameState = GameState.None;
        m_isBoardReadyToFall = false;
        m_uiBlocked = false;
        m_playerLeaveMatch = false;
        m_status = null;
        TimeBasedBase.SetTimerPause(false);
        if (m_managerHUD != null && m_managerHUD.m_gameHUDPanelPlumes != null)
        {
            m_managerHUD.DestroyFeedbackFX();
        }
        if (m_board != null)
        {
            m_board.LeaveGame();
        }
        if (unloadLevel)
        {
            if (ManagerScenes.instance != null)
            {
                ManagerScenes.instance.UnloadGameLevel();
            }
            if (m_ownBoard != null)
            {
                Destroy(m_ownBoard.gameObject);
                m_ownBoard = null;
            }
            m_board = null;
            m_boardBuilt = false;
        }
        if (wasActive)
        {
            Console.Log("ManagerGame: left the match");
            PlayerProfile.SaveGame(true);
        }
        if (enterMenu && ManagerUIMain.instance != null)
        {
            ManagerUIMain.instance.PopUIStateStack();
        }
    }

    #endregion

    #region Powers, board and effects

    public ActionPower GetPower(string powerCode)
    {
        foreach (ActionPower power in m_powers)
        {
            if (power.GetCode() == powerCode)
            {
                return power;
            }
        }
        Console.LogError("ManagerGame: no power " + powerCode);
        return null;
    }

    public ActionPower GetPower(PowerType type)
    {
        foreach (ActionPower power in m_powers)
        {
            if (power.GetPowerType() == type)
            {
                return power;
            }
        }
        Console.LogError("ManagerGame: no power " + type);
        return null;
    }

    public ActionPower GetPower(Elemental elem, Card card)
    {
        foreach (ActionPower power in m_powers)
        {
            if (power.GetElement() == elem && power.GetCard() == card)
            {
                return power;
            }
        }
        Console.LogError("ManagerGame: no power " + elem + " " + card);
        return null;
    }

    /// <summary>
    /// The prefab of an item a target carries, with its ControlItem kind: the bomb, the heart, the
    /// floating rainbow and hourglass, a plain item for the others.
    /// </summary>
    public GameObject GetItemPrefab(Item item)
    {
        GameObject prefab;
        if (!m_itemPrefabs.TryGetValue(item, out prefab))
        {
            Type type = item == Item.Bomb ? typeof(ControlItemBomb) : item == Item.Health ? typeof(ControlItemHealth)
                : (item == Item.Rainbow || item == Item.Hourglass) ? typeof(ControlItemFloating) : typeof(ControlItem);
            prefab = ((Component)Resources.Load(m_prefabsPath + "Items/Item" + item, type)).gameObject;
            m_itemPrefabs[item] = prefab;
        }
        return prefab;
    }

    /// <summary>
    /// The object of a board place (TargetPlaceGame): on the places' layer, one cell wide, under the
    /// board's pivot so it turns with the board.
    /// </summary>
    public Transform CreateTargetPlaceObj()
    {
        GameObject place = new GameObject("TargetPlace");
        place.layer = g_Globals.m_layerTargetPlace;
        if (m_board != null)
        {
            place.transform.SetParent(m_board.m_allTargetsPivot, false);
        }
        place.AddComponent<TargetPlaceInGame>();
        place.AddComponent<PolygonCollider2D>().points = CellShape();
        return place.transform;
    }

    /// <summary>
    /// A warp hole at the position; its ends are on the warps' layer.
    /// </summary>
    public ControlWarp CreateWarp(Vector3 pos)
    {
        ControlWarp warp = Instantiate(Resources.Load<ControlWarp>(m_prefabsPath + "WarpHole"), pos, Quaternion.identity);
        warp.name = "WarpHole";
        Console.Log("ManagerGame: a warp hole opens at " + pos);
        warp.m_warpA.gameObject.layer = g_Globals.m_layerWarp;
        warp.m_warpB.gameObject.layer = g_Globals.m_layerWarp;
        return warp;
    }

    /// <summary>
    /// The earthquake power: every target on the board breaks (giving no points), from the bottom row
    /// up, and the board refills anew.
    /// </summary>
    public void DoEarthquake(ControlPlayer player)
    {
        Console.Log("ManagerGame: earthquake by " + player.m_name);
        CameraMan.DoRumbleLF(2f);
        foreach (ControlTarget target in new List<ControlTarget>(ControlTarget.m_allTargets))
        {
            if (target.IsTargetAlive() && target.m_targetPlace != null)
            {
                target.m_diedByEarthquake = true;
                target.m_timerToDie = 0.05f * target.m_targetPlace.m_height;
                target.Die(null, true);
            }
        }
    }

    /// <summary>
    /// The board for the log: its rows from the top, split by '/', each target its colour's initial ('*' rainbow
    /// colour or item, 'o' none), in lower case when frozen, '#' under snow, '~' smoke, '+' holy water, '.' dead.
    /// </summary>
    private static string BoardText()
    {
        List<ControlTarget> targets = new List<ControlTarget>(ControlTarget.m_allTargets);
        targets.Sort((a, b) => Mathf.RoundToInt(a.transform.position.y) != Mathf.RoundToInt(b.transform.position.y)
            ? b.transform.position.y.CompareTo(a.transform.position.y) : a.transform.position.x.CompareTo(b.transform.position.x));
        System.Text.StringBuilder text = new System.Text.StringBuilder();
        for (int i = 0; i < targets.Count; i++)
        {
            ControlTarget t = targets[i];
            if (i > 0 && Mathf.RoundToInt(t.transform.position.y) != Mathf.RoundToInt(targets[i - 1].transform.position.y))
            {
                text.Append('/');
            }
            Gem gem = t.GetGem();
            char c = gem.m_item == Item.Rainbow ? '*' : "YBR*o"[(int)gem.m_color];
            text.Append(!t.IsTargetAlive() ? '.' : t.IsSmoke() ? '~' : t.IsHiddenValue() ? '#' : t.IsHolyWater() ? '+' : t.IsFrozen() ? char.ToLower(c) : c);
        }
        return text.ToString();
    }

    /// <summary>
    /// The swap power: the two targets change places along curved paths.
    /// </summary>
    public void DoSwap(ControlTarget a, ControlTarget b)
    {
        a.SwapPosition(b, 0.5f, 0.25f, true);
        CameraMan.DoRumbleHF(0.5f);
    }

    /// <summary>
    /// Veils the scene behind the match by amount, wearing off over duration seconds.
    /// </summary>
    public void FadeBackground(float amount, float duration)
    {
        m_fadeAmount = amount;
        m_fadeDuration = Mathf.Max(duration, 0.01f);
        m_fadeTimer = m_fadeDuration;
    }

    public void ExecDelayed(float delay, Action action)
    {
        StartCoroutine(CoExecDelayed(delay, action));
    }

    private IEnumerator CoExecDelayed(float delay, Action action)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        else
        {
            yield return null;
        }
        action();
    }

    /// <summary>
    /// An effect instance; without a prefab a blank effect object.
    /// </summary>
    public static Transform InstantiateFX(Transform prefab)
    {
        return Instantiate(prefab != null ? prefab : Resources.Load<Transform>(m_prefabsPath + "FX"));
    }

    public static Transform InstantiateFX(Transform prefab, Vector3 pos, Quaternion rot)
    {
        return Instantiate(prefab != null ? prefab : Resources.Load<Transform>(m_prefabsPath + "FX"), pos, rot);
    }

    #endregion
}
