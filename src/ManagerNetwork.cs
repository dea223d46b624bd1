using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

/// <summary>
/// The game's side of its server (Base scene singleton). At start it loads the save, waits for the game
/// server's address from the master server, starts the UDP clients, signs the player in (creating the
/// account on the first run) and loads the player's data. It then serves the shop, packs, chest and PvP
/// calls, drives ManagerPVP, and carries the messages of an online match (wire format: README, "Game
/// server protocol").
/// </summary>
public class ManagerNetwork : MonoBehaviour
{
    /// <summary>
    /// The opponent of an online match, as the server describes it; set on the local ControlPlayer once the
    /// match is ready.
    /// </summary>
    public class PlayerNetworkStatus
    {
        public string m_opponentToken;
        public string m_opponentName;
        /// <summary>ArcherColor index of the opponent.</summary>
        public int m_opponentColor;
        public int m_opponentLevel;
        /// <summary>Maximum energy of the opponent per gem colour.</summary>
        public int[] m_opponentEnergy;
        /// <summary>The opponent's 3 power cards.</summary>
        public string[] m_opponentSelCardIds;
        /// <summary>True when the opponent is played on this device for the server (ControlPlayerComputer, ComputerEnemyType.Player).</summary>
        public bool m_isComputer;
        /// <summary>Difficulty (0..1) of that computer opponent.</summary>
        public float m_difficulty;
        /// <summary>Board seed shared by both devices (ControlTarget.SetRandomSeed).</summary>
        public int m_seed;
        /// <summary>True when the opponent plays the first turn.</summary>
        public bool m_opponentStarts;
        private string m_opponentFbId;
        private ManagerFacebook.User m_fbUser;

        public PlayerNetworkStatus(string fbId)
        {
            m_opponentFbId = fbId;
        }

        /// <summary>The opponent's Facebook user (for the picture), or null without a Facebook id.</summary>
        public ManagerFacebook.User GetFbOpponentUser()
        {
            if (string.IsNullOrEmpty(m_opponentFbId)) return null;
            return m_fbUser ?? (m_fbUser = new ManagerFacebook.User(m_opponentFbId, m_opponentName));
        }
    }

    /// <summary>
    /// Request/answer bookkeeping of one UDP client: numbers each request, reads the answers from the
    /// socket, resends after a time-out, joins multi-part answers and calls back once per request.
    /// </summary>
    public class UdpRequests
    {
        private class Pending
        {
            public string m_packet;
            public int m_triesLeft;
            public float m_timer;
            public Action<string> m_ok;
            public Action<string> m_error;
            public string[] m_parts;
        }

        /// <summary>Seconds without an answer before a request is resent.</summary>
        public const float m_timeoutSeconds = 3f;
        /// <summary>Request ids count up from a random start, shared by the clients of this run.</summary>
        private static int m_nextRequestId = new System.Random().Next(1, 1 << 24);
        private readonly Dictionary<int, Pending> m_pending = new Dictionary<int, Pending>();
        private readonly ClientUdpBase m_owner;

        public UdpRequests(ClientUdpBase owner)
        {
            m_owner = owner;
        }

        /// <summary>Sends "rid|request"; ok gets the answer's payload, error the code ("E00" when the last of the tries timed out).</summary>
        public void Send(string request, int tries, Action<string> ok, Action<string> error)
        {
            if (!m_owner.IsInitialized()) { Fail(error, "E00"); return; }
            int rid = m_nextRequestId++;
            Pending p = new Pending { m_packet = rid + "|" + request, m_triesLeft = Mathf.Max(1, tries) - 1, m_ok = ok, m_error = error };
            m_pending[rid] = p;
            m_owner.SendPacket(p.m_packet);
        }

        /// <summary>Reads every datagram waiting on the socket, then resends or fails the requests that timed out.</summary>
        public void Update(UdpClient socket, float dt)
        {
            while (socket != null)
            {
                byte[] data;
                try
                {
                    if (socket.Available <= 0) break;
                    IPEndPoint from = null;
                    data = socket.Receive(ref from);
                }
                catch (SocketException) { break; }
                catch (ObjectDisposedException) { break; }
                Receive(Encoding.ASCII.GetString(data));
            }

            List<int> expired = null;
            foreach (KeyValuePair<int, Pending> kv in m_pending)
            {
                kv.Value.m_timer += dt;
                if (kv.Value.m_timer >= m_timeoutSeconds) (expired ?? (expired = new List<int>())).Add(kv.Key);
            }
            if (expired == null) return;
            foreach (int rid in expired)
            {
                Pending p = m_pending[rid];
                if (p.m_triesLeft > 0)
                {
                    p.m_triesLeft--;
                    p.m_timer = 0f;
                    m_owner.SendPacket(p.m_packet);
                }
                else
                {
                    m_pending.Remove(rid);
                    Fail(p.m_error, "E00");
                }
            }
        }

        /// <summary>Handles one answer: "rid|OK|payload", "rid|ERR|code" or a part "rid|MP|k|n|chunk".</summary>
        private void Receive(string text)
        {
            int bar = text.IndexOf('|');
            int rid;
            Pending p;
            if (bar <= 0 || !int.TryParse(text.Substring(0, bar), NumberStyles.Integer, CultureInfo.InvariantCulture, out rid) || !m_pending.TryGetValue(rid, out p))
                return; // late answer of a request already done, or noise
            string rest = text.Substring(bar + 1);
            if (rest.StartsWith("MP|"))
            {
                string[] f = rest.Split(new[] { '|' }, 4);
                int k, n;
                if (f.Length < 4 || !int.TryParse(f[1], out k) || !int.TryParse(f[2], out n) || n <= 0 || k < 0 || k >= n) return;
                if (p.m_parts == null || p.m_parts.Length != n) p.m_parts = new string[n];
                p.m_parts[k] = f[3];
                p.m_timer = 0f;
                if (Array.IndexOf(p.m_parts, null) >= 0) return;
                rest = string.Concat(p.m_parts);
            }
            m_pending.Remove(rid);
            if (rest.StartsWith("OK|"))
            {
                try { if (p.m_ok != null) p.m_ok(rest.Substring(3)); }
                catch (Exception ex) { Console.LogError("Server answer handling failed: " + ex); }
            }
            else
            {
                Fail(p.m_error, rest.StartsWith("ERR|") ? rest.Substring(4) : "E01");
            }
        }

        private static void Fail(Action<string> error, string code)
        {
            g_Misc.SetLastErrorMsg(code);
            try { if (error != null) error(code); }
            catch (Exception ex) { Console.LogError("Server error handling failed: " + ex); }
        }
    }

    private enum NetState
    {
        LoadingSave,
        WaitServerAddress,
        SigningIn,
        Ready
    }

    [Serializable] private class MatchOpponent { public string token; public string fbId; public string gameName; public int gameColor; public int level; public int[] energy; public string[] selCardIds; public bool isComputer; public float difficulty; }
    [Serializable] private class MatchStartAnswer { public bool ready; public string matchId; public int seed; public string firstToken; public MatchOpponent opponent; }
    [Serializable] private class SeqAnswer { public int seq; }
    [Serializable] private class MatchEvent { public int seq; public string type; public string code; public string data; }
    [Serializable] private class MatchPollAnswer { public MatchEvent[] events; public bool over; }
    [Serializable] private class MatchReport { public string stage; public bool isWinner; public bool isDraw; public bool playerLeft; public int earnedStars; public int[] starColors; public int[] stickers; public int keys; }
    [Serializable] private class SeedsWire { public int fire; public int ice; public int magic; }
    [Serializable] private class MatchResults { public SeedsWire rewards; public string[] unlocks; public int earnedXP; public int earnedStars; public int[] starColors; public int[] opponentMaxEnergy; public bool isWinner; public bool isDraw; public bool stageDone; public bool opponentHasQuit; public string opponentToken; public int wins; }

    public static ManagerNetwork instance = null;
    /// <summary>Set once the player's data came from the server.</summary>
    public static bool m_isPlayerDataLoaded = false;
    /// <summary>Set by the game to have the rankings loaded again.</summary>
    public static bool m_refreshPlayerRankings = false;

    /// <summary>The local (human) player; in an online match it carries the opponent's PlayerNetworkStatus. Set at run time, not scene data.</summary>
    [System.NonSerialized]
    public ControlPlayer m_player;
    public ClientPlayerProfile m_clientPlayerProfile;
    public ClientMatchmaking m_clientMatchmaking;
    /// <summary>Set when the opponent of the current online match forfeited or left.</summary>
    [HideInInspector]
    public bool m_opponentHasQuit = false;

    private const float m_retrySeconds = 5f;
    private const float m_saveWaitSeconds = 10f;
    private const float m_matchStartWaitSeconds = 30f;
    private const float m_matchStartRepeatSeconds = 1f;
    private const float m_pollSeconds = 0.2f;
    private const float m_aimSendSeconds = 0.1f;

    private ManagerPVP m_managerPVP;
    private NetState m_state = NetState.LoadingSave;
    private bool m_saveLoaded = false;
    private bool m_accountCreated = false;
    private float m_stateTimer = 0f;
    private float m_retryTimer = 0f;
    private bool m_signInPending = false;
    /// <summary>Set when the cloud save brought another player's login after the sign-in had begun.</summary>
    private bool m_signInAgain = false;
    private bool m_rankingsPending = false;
    private float m_rankingsRetryTimer = 0f;
    private bool m_checkingFriends = false;

    // Online match
    private UnlockableStage m_matchStage;
    private string m_matchId;
    private bool m_matchStarting = false;
    private float m_matchStartElapsed;
    private float m_matchStartRepeat;
    private string[] m_matchCards;
    private Action<PlayerNetworkStatus> m_onMatchReady;
    private PlayerProfileError m_onMatchError;
    private int m_lastSeq;
    private float m_pollTimer;
    private bool m_pollPending;
    private float m_aimTimer;
    private float m_lastAimSent = float.NaN;
    private float m_lastComputerAimSent = float.NaN;
    private string m_lastPowerSent;
    private readonly Queue<MatchEvent> m_events = new Queue<MatchEvent>();
    /// <summary>Messages of a match not run on the server, taken as relayed on the next frame.</summary>
    private readonly List<Action> m_localRelays = new List<Action>();

    void Awake()
    {
        instance = this;
        if (m_clientPlayerProfile == null) m_clientPlayerProfile = gameObject.AddComponent<ClientPlayerProfile>();
        if (m_clientMatchmaking == null) m_clientMatchmaking = gameObject.AddComponent<ClientMatchmaking>();
        m_clientPlayerProfile.m_manager = this;
        m_clientMatchmaking.m_manager = this;
        m_managerPVP = new ManagerPVP(this, m_clientMatchmaking, m_clientPlayerProfile);
    }

    void Start()
    {
        m_state = NetState.LoadingSave;
        m_stateTimer = 0f;
        PlayerProfile.LoadGame((bool success, bool hasLoggedIn) =>
        {
            m_saveLoaded = true;
            // The cloud save (Google Play) holds another player's login: sign in again with it and reload his data.
            if (success && hasLoggedIn && m_state != NetState.LoadingSave) m_signInAgain = true;
        });
    }

    void Update()
    {
        float dt = Time.unscaledDeltaTime;
        if (m_retryTimer > 0f) m_retryTimer -= dt;
        switch (m_state)
        {
            case NetState.LoadingSave:
                // The cloud save may never answer; the local one (or none) is used then.
                m_stateTimer += dt;
                if (m_saveLoaded || m_stateTimer >= m_saveWaitSeconds) m_state = NetState.WaitServerAddress;
                break;
            case NetState.WaitServerAddress:
                if (!string.IsNullOrEmpty(GetMasterServerAddress.m_serverBaseURL) && m_retryTimer <= 0f && StartClients())
                {
                    m_state = NetState.SigningIn;
                    SignIn();
                }
                break;
            case NetState.SigningIn:
                if (!m_signInPending && m_retryTimer <= 0f) SignIn();
                break;
            case NetState.Ready:
                if (m_signInAgain && !m_signInPending)
                {
                    Console.Log("Signed in to another player's save: signing in again");
                    m_isPlayerDataLoaded = false;
                    m_state = NetState.SigningIn;
                    break;
                }
                if ((!m_clientPlayerProfile.IsInitialized() || !m_clientMatchmaking.IsInitialized()) && m_retryTimer <= 0f) StartClients();
                break;
        }

        if (m_isPlayerDataLoaded)
        {
            if (m_managerPVP.IsInitialized() && ManagerUIMain.instance != null)
            {
                bool checking = ManagerUIMain.instance.GetCurrUIState() == UIState.PVPList;
                if (checking != m_checkingFriends)
                {
                    m_checkingFriends = checking;
                    m_managerPVP.TogglePVPStatusCheck(checking);
                }
            }
            m_managerPVP.UpdatePVPState(dt);

            if (m_rankingsRetryTimer > 0f) m_rankingsRetryTimer -= dt;
            if (m_refreshPlayerRankings && !m_rankingsPending && m_rankingsRetryTimer <= 0f) RefreshRankings();
        }

        UpdateMatch(dt);
    }

    // ********************
    // START, SIGN-IN AND PLAYER DATA
    // ********************

    /// <summary>Starts both UDP clients on the game server's address; on failure tries again later.</summary>
    private bool StartClients()
    {
        string address = GetMasterServerAddress.m_serverBaseURL;
        try
        {
            bool ok = (m_clientPlayerProfile.IsInitialized() || m_clientPlayerProfile.StartClient(address))
                   && (m_clientMatchmaking.IsInitialized() || m_clientMatchmaking.StartClient(address));
            if (!ok) m_retryTimer = m_retrySeconds;
            return ok;
        }
        catch (Exception ex)
        {
            Console.LogError("Game server address \"" + address + "\" unusable: " + ex.Message);
            m_clientPlayerProfile.StopClient();
            m_clientMatchmaking.StopClient();
            m_retryTimer = m_retrySeconds;
            return false;
        }
    }

    /// <summary>Signs in with the saved login, or creates the account when there is none (or the server does not know it).</summary>
    private void SignIn()
    {
        PlayerLogin login = PlayerProfile.gameData.login;
        m_signInPending = true;
        m_signInAgain = false;
        if (!login.IsValid())
        {
            CreateAccount();
            return;
        }
        m_clientPlayerProfile.SignIn(g_Globals.m_gameVersion, login.id, login.passcode, ApplyPlayerData, (string errorCode) =>
        {
            if (errorCode.Contains("E02") && !m_accountCreated) CreateAccount();
            else SignInFailed(errorCode);
        }, 3, "sign-in");
    }

    private void CreateAccount()
    {
        m_clientPlayerProfile.CreateAccount(g_Globals.m_gameVersion, g_Globals.MyGetDeviceUniqueIdentifier(), (PlayerLogin login) =>
        {
            m_accountCreated = true;
            GameData data = PlayerProfile.gameData;
            data.login = login;
            if (login.info != null) data.info = login.info;
            login.info = data.info;
            PlayerProfile.SaveGame(true);
            SignIn();
        }, SignInFailed, 3, "new account");
    }

    private void SignInFailed(string errorCode)
    {
        Console.LogError("Sign-in failed: " + errorCode + ", trying again in " + m_retrySeconds + " s");
        m_signInPending = false;
        m_retryTimer = m_retrySeconds;
    }

    /// <summary>Puts the player's data from the server into PlayerProfile.gameData.</summary>
    private void ApplyPlayerData(ClientPlayerProfile.PlayerData d)
    {
        GameData data = PlayerProfile.gameData;
        if (d.info != null) data.info = d.info;
        data.login.info = data.info;
        if (d.gameVars != null) data.gameVars = d.gameVars;
        if (d.prices != null) data.prices = d.prices;
        if (d.deck != null) data.deck = d.deck;
        if (d.packs != null) data.packs = d.packs;
        if (d.pocket != null) data.pocket = d.pocket;
        data.offers = d.offers ?? new List<GameOffer>();
        if (d.garden != null) data.garden = d.garden;
        if (d.chest != null) data.chest = d.chest;
        if (d.collection != null) data.collection = d.collection;
        data.rankings = ClientPlayerProfile.RankingEntry.ToList(d.rankings);
        MarkFacebookFriends();
        if (d.progress != null) data.progress = new PlayerProgress(d.progress);
        data.RefreshTimers();
        PlayerProfile.SaveGame(true);

        m_signInPending = false;
        m_state = NetState.Ready;
        m_refreshPlayerRankings = false;
        m_isPlayerDataLoaded = true;
        // Signed in: the player polls for PvP as available (ManagerPVP starts UNAVAILABLE).
        m_managerPVP.ResumePVP();
        Console.Log("Player data loaded: " + data.info.gameName + " (" + data.login.id + ")");
        // The server's game vars name a newer version of the game: the player is asked to download it.
        if (data.gameVars.AskForDownloadNewVersion() && ManagerUIMain.instance != null)
            ManagerUIMain.instance.ShowDialogGeneric(DialogType.Information, string.Empty, Localization.Get("NewVersionDialog_Msg"));
    }

    /// <summary>Loads the rankings again (the player, his PvP friends and his Facebook friends).</summary>
    private void RefreshRankings()
    {
        List<string> fbIds = new List<string>();
        foreach (ManagerFacebook.User f in PlayerProfile.gameData.fbFriends) fbIds.Add(f.m_fbId);
        m_rankingsPending = true;
        m_clientPlayerProfile.GetRankings(PlayerProfile.gameData.login.id, PlayerProfile.gameData.login.passcode, fbIds.ToArray(),
            (List<PlayerInfoRankings> players) =>
            {
                m_rankingsPending = false;
                m_refreshPlayerRankings = false;
                foreach (PlayerInfoRankings p in players) PlayerProfile.gameData.AddPlayerToRankings(p);
                MarkFacebookFriends();
                ScreenPVP.m_refreshFriendsList = true;
                ScreenStartLevelSelector.m_refreshRankingCoat = true;
            },
            (string errorCode) =>
            {
                m_rankingsPending = false;
                m_rankingsRetryTimer = m_retrySeconds;
            }, 3, "rankings");
    }

    private static void MarkFacebookFriends()
    {
        foreach (PlayerInfoRankings p in PlayerProfile.gameData.rankings)
            foreach (ManagerFacebook.User f in PlayerProfile.gameData.fbFriends)
                if (!string.IsNullOrEmpty(p.fbId) && p.fbId == f.m_fbId) p.isFriend = true;
    }

    /// <summary>A request needs the player signed in; otherwise it fails at once as "no connection".</summary>
    private static bool CheckSignedIn(PlayerProfileError onError)
    {
        if (m_isPlayerDataLoaded) return true;
        g_Misc.SetLastErrorMsg("E00");
        if (onError != null) onError("E00");
        return false;
    }

    // ********************
    // SHOP, PACKS, CHEST, PURCHASES
    // ********************

    /// <summary>Buys a pack offer (S1, M1, L1, XL1, CHEST); Ok gets the packs bought and the player's packs.</summary>
    public void BuyPackOffer(string offerId, Action<Packs, Packs> onOk, PlayerProfileError onError)
    {
        if (!CheckSignedIn(onError)) return;
        PlayerLogin login = PlayerProfile.gameData.login;
        m_clientPlayerProfile.BuyPackOffer(login.id, login.passcode, offerId, (Packs purchased, Packs packs) =>
        {
            PlayerProfile.gameData.packs = packs;
            // The server took the offer's price; the pocket follows it.
            PlayerProfile.gameData.PackOfferPurchased(offerId);
            if (onOk != null) onOk(purchased, packs);
        }, onError, 3, "offer " + offerId);
    }

    /// <summary>Opens a pack of type "0".."3"; Ok gets (new cards, deck, packs, new stickers, all stickers). Callbacks may be null.</summary>
    public void OpenPlayerPack(string packType, Action<Deck, Deck, Packs, Sticker[], Sticker[]> onOk, PlayerProfileError onError)
    {
        if (!CheckSignedIn(onError)) return;
        PlayerLogin login = PlayerProfile.gameData.login;
        m_clientPlayerProfile.OpenPlayerPack(login.id, login.passcode, packType, (Deck newCards, Deck deck, Packs packs, Sticker[] newStickers, Sticker[] stickers, int repeatedStickers) =>
        {
            PlayerProfile.gameData.deck = deck;
            PlayerProfile.gameData.packs = packs;
            if (stickers != null) PlayerProfile.gameData.collection.SetStickers(stickers);
            PlayerProfile.gameData.collection.repeatedStickers = repeatedStickers;
            if (onOk != null) onOk(newCards, deck, packs, newStickers, stickers);
        }, onError, 3, "pack " + packType);
    }

    /// <summary>Opens the chest taking option index (0..2), paying tokens when usedTokens; Ok gets pocket, deck, chest.</summary>
    public void OpenChest(int index, bool usedTokens, Action<Pocket, Deck, Chest> onOk, PlayerProfileError onError)
    {
        if (!CheckSignedIn(onError)) return;
        PlayerLogin login = PlayerProfile.gameData.login;
        m_clientPlayerProfile.OpenChest(login.id, login.passcode, index, usedTokens, (Pocket pocket, Deck deck, Chest chest) =>
        {
            PlayerProfile.gameData.pocket = pocket;
            PlayerProfile.gameData.deck = deck;
            PlayerProfile.gameData.chest = chest;
            if (onOk != null) onOk(pocket, deck, chest);
        }, onError, 3, "chest");
    }

    /// <summary>Has the server validate a store purchase (receipt and transaction id in Base64); Ok gets (bought, pocket, offers).</summary>
    public void ValidatePlayerPurchase(string receipt, string transactionId, string productName, Action<Pocket, Pocket, List<GameOffer>> onOk, PlayerProfileError onError)
    {
        if (!CheckSignedIn(onError)) return;
        PlayerLogin login = PlayerProfile.gameData.login;
        m_clientPlayerProfile.ValidatePlayerPurchase(login.id, login.passcode, receipt, transactionId, productName, (Pocket purchased, Pocket pocket, List<GameOffer> offers) =>
        {
            PlayerProfile.gameData.pocket = pocket;
            PlayerProfile.gameData.offers = offers;
            if (onOk != null) onOk(purchased, pocket, offers);
        }, onError, 3, "purchase " + productName);
    }

    // ********************
    // PVP (forwarded to ManagerPVP)
    // ********************

    /// <summary>Adds the player with this PvP id to the rankings as a PvP friend.</summary>
    public void AddPVPFriend(string pvpId, bool isFriend, AddPVPFriendOk onOk, PlayerProfileError onError)
    {
        m_managerPVP.AddPVPFriend(PlayerProfile.gameData.login, pvpId, isFriend, onOk, onError);
    }

    /// <summary>Challenges this player; false when a challenge can't be made now.</summary>
    public bool RequestPVPMatch(string token)
    {
        return m_managerPVP.RequestPVPMatch(token);
    }

    /// <summary>Accepts or refuses the challenge received.</summary>
    public void RespondPVPRequest(bool accept)
    {
        m_managerPVP.RequestResponse(accept);
    }

    /// <summary>Back to available (a challenge given up).</summary>
    public void ResumePVP()
    {
        m_managerPVP.ResumePVP();
    }

    /// <summary>Switches PvP on or off for this player.</summary>
    public void TogglePVP(bool on)
    {
        m_managerPVP.TogglePVP(on);
    }

    /// <summary>Can the player take a challenge now: signed in, PvP unlocked, and not in a match.</summary>
    public bool IsPVPAvailable()
    {
        return m_isPlayerDataLoaded && m_managerPVP.IsInitialized() && m_managerPVP.IsPVPUnlocked()
            && m_matchId == null && !m_matchStarting
            && (ManagerUIMain.instance == null || ManagerUIMain.instance.GetCurrUIState() != UIState.InGame);
    }

    /// <summary>A UDP client could not send; it is started again.</summary>
    public void UDPCallback_Error(string error, bool restartClient)
    {
        Console.LogError("Game server connection error: " + error);
        g_Misc.SetLastErrorMsg(error);
        if (restartClient) m_retryTimer = 0f;
    }

    // ********************
    // ONLINE MATCH
    // ********************

    /// <summary>
    /// Asks the server for the match of this stage with the player's 3 cards: against a PvP friend for a PvP
    /// stage (the opponent agreed through ManagerPVP), otherwise against an opponent the server provides.
    /// When the match is ready the opponent's status is put on m_player (ScreenVersus then goes on) and
    /// onReady gets it; onError gets "E00" when no match came within 30 s, or the server's code.
    /// </summary>
    public void StartOnlineMatch(UnlockableStage stage, string[] selCardIds, Action<PlayerNetworkStatus> onReady, PlayerProfileError onError)
    {
        if (m_player == null && ManagerGame.instance != null) m_player = ManagerGame.instance.m_singlePlayer;
        ResetMatch();
        if (!CheckSignedIn(onError)) return;
        if (stage.m_type == StageType.PvP) m_managerPVP.EnterPVPState(PVPState.INGAME);
        m_matchStage = stage;
        m_matchCards = selCardIds;
        m_onMatchReady = onReady;
        m_onMatchError = onError;
        m_matchStarting = true;
        m_matchStartElapsed = 0f;
        SendMatchStart();
    }

    private void SendMatchStart()
    {
        m_matchStartRepeat = -1f;
        UnlockableStage stage = m_matchStage;
        string opponent = stage.m_type == StageType.PvP ? m_managerPVP.GetCurrPVPOpponentToken() : null;
        PlayerLogin login = PlayerProfile.gameData.login;
        m_clientMatchmaking.MatchRequest<MatchStartAnswer>("MSTART|" + login.id + "|" + login.passcode + "|" + stage.m_id + "|" + (int)stage.m_type
            + "|" + string.Join(",", m_matchCards ?? new string[0]) + "|" + (opponent ?? string.Empty), 3,
            (MatchStartAnswer a) =>
            {
                if (!m_matchStarting || stage != m_matchStage) return;
                if (!a.ready || a.opponent == null)
                {
                    m_matchStartRepeat = m_matchStartRepeatSeconds;
                    return;
                }
                MatchOpponent o = a.opponent;
                PlayerNetworkStatus status = new PlayerNetworkStatus(o.fbId);
                status.m_opponentToken = o.token;
                status.m_opponentName = o.gameName;
                status.m_opponentColor = o.gameColor;
                status.m_opponentLevel = o.level;
                status.m_opponentEnergy = o.energy;
                status.m_opponentSelCardIds = o.selCardIds;
                status.m_isComputer = o.isComputer;
                status.m_difficulty = o.difficulty;
                status.m_seed = a.seed;
                status.m_opponentStarts = a.firstToken == o.token;
                m_matchId = a.matchId;
                m_matchStarting = false;
                if (m_player != null) m_player.m_playerNetworkStatus = status;
                if (m_onMatchReady != null) m_onMatchReady(status);
            },
            (string errorCode) =>
            {
                if (stage == m_matchStage && m_matchStarting) MatchStartFailed(errorCode);
            });
    }

    private void MatchStartFailed(string errorCode)
    {
        Console.LogError("Online match not started: " + errorCode);
        bool pvp = m_matchStage != null && m_matchStage.m_type == StageType.PvP;
        PlayerProfileError onError = m_onMatchError;
        ResetMatch();
        if (pvp) m_managerPVP.ResumePVP();
        if (onError != null) onError(errorCode);
    }

    /// <summary>
    /// Reports the end of the stage's match (also for a stage played without the server) and applies the
    /// server's results: unlocks, rewards, wins of the stage, PvP counters. onDone gets them as EndOfMatchResults.
    /// </summary>
    public void EndOnlineMatch(UnlockableStage stage, bool isWinner, bool isDraw, bool playerLeft, int earnedStars, GameColor[] starColors,
        Action<EndOfMatchResults> onDone, PlayerProfileError onError)
    {
        if (!CheckSignedIn(onError)) return;
        PlayerScore found = ManagerGame.instance.m_singlePlayer.m_score; // the stickers (collection item indices) and keys the player found
        MatchReport report = new MatchReport { stage = stage.m_id, isWinner = isWinner, isDraw = isDraw, playerLeft = playerLeft, earnedStars = earnedStars, stickers = found.m_stickers.ToArray(), keys = found.m_keys };
        report.starColors = new int[starColors != null ? starColors.Length : 0];
        for (int i = 0; i < report.starColors.Length; ++i) report.starColors[i] = (int)starColors[i];
        PlayerLogin login = PlayerProfile.gameData.login;
        string matchId = stage == m_matchStage ? m_matchId : null;
        m_clientMatchmaking.MatchRequest<MatchResults>("MEND|" + login.id + "|" + login.passcode + "|" + (matchId ?? string.Empty) + "|" + ToWireJson(report), 3,
            (MatchResults r) =>
            {
                GameData data = PlayerProfile.gameData;
                string[] unlocks = r.unlocks ?? new string[0];
                data.ApplyUnlocks(ref unlocks);
                Rewards rewards = new Rewards(0);
                if (r.rewards != null) { rewards.fire = r.rewards.fire; rewards.ice = r.rewards.ice; rewards.magic = r.rewards.magic; }
                // The seeds and XP reach the pocket as ScreenEndGame counts them (its totals are the pocket plus the reward).
                stage.m_curWins = r.wins;
                bool pvp = stage.m_type == StageType.PvP;
                if (pvp && !string.IsNullOrEmpty(r.opponentToken))
                    data.ApplyPVPResults(r.opponentToken, (r.opponentHasQuit || (r.isWinner && !r.isDraw)) ? 1 : r.isDraw ? 0 : -1);
                GameColor[] colors = new GameColor[r.starColors != null ? r.starColors.Length : 0];
                for (int i = 0; i < colors.Length; ++i) colors[i] = (GameColor)r.starColors[i];
                EndOfMatchResults results = new EndOfMatchResults();
                results.Set(stage, rewards, unlocks, r.earnedXP, r.earnedStars, colors, r.opponentMaxEnergy, r.isWinner, r.isDraw, r.stageDone, r.opponentHasQuit || m_opponentHasQuit);
                if (stage == m_matchStage) m_matchId = null;
                if (pvp) m_managerPVP.ResumePVP();
                PlayerProfile.SaveGame(true);
                if (onDone != null) onDone(results);
            }, onError);
    }

    /// <summary>Leaves the online match (forfeit if it is still running) and clears the opponent's status.</summary>
    public void LeaveOnlineMatch()
    {
        if (m_matchId != null) m_clientMatchmaking.MatchRequest<SeqAnswer>("MQUIT|" + m_matchId, 3, null, null);
        bool pvp = m_matchStage != null && m_matchStage.m_type == StageType.PvP;
        ResetMatch();
        if (pvp) m_managerPVP.ResumePVP();
    }

    private void ResetMatch()
    {
        m_matchId = null;
        m_matchStage = null;
        m_matchStarting = false;
        m_onMatchReady = null;
        m_onMatchError = null;
        m_opponentHasQuit = false;
        m_lastSeq = 0;
        m_pollPending = false;
        m_lastAimSent = m_lastComputerAimSent = float.NaN;
        m_lastPowerSent = null;
        m_events.Clear();
        if (m_player != null) m_player.m_playerNetworkStatus = null;
    }

    private ControlPlayerNetwork Opponent()
    {
        return m_player != null ? m_player.m_opponentPlayer as ControlPlayerNetwork : null;
    }

    private bool IsRemoteOpponent()
    {
        return m_matchId != null && m_player != null && m_player.m_playerNetworkStatus != null && !m_player.m_playerNetworkStatus.m_isComputer;
    }

    /// <summary>
    /// Sends a message of the match; apply runs when the server took it (the relay, or the ack of a human
    /// action), or on the next frame when no match runs on the server; after the last try failed only when the
    /// message has more than one try (actions and chat, not aim samples).
    /// </summary>
    private void Relay(string request, int tries, Action apply)
    {
        if (m_matchId == null)
        {
            // The caller first finishes its own step (e.g. the human entering WaitShootAck).
            if (apply != null) m_localRelays.Add(apply);
            return;
        }
        m_clientMatchmaking.MatchRequest<SeqAnswer>(request.Replace("{match}", m_matchId), tries,
            (SeqAnswer a) => { if (apply != null) apply(); },
            (string errorCode) =>
            {
                Console.LogWarning("Match message not relayed (" + errorCode + "): " + request);
                if (apply != null && tries > 1) apply();
            });
    }

    /// <summary>
    /// Sends an action of the local player (or of the computer opponent run here) to the match. Its params end with the
    /// match clock (TimeBasedBase) it was played at, "params;clock", so that cycle colours stand as the player saw them.
    /// </summary>
    public void SendPlayerAction(string code, string param, bool fromComputer = false)
    {
        ControlPlayer actor = fromComputer ? Opponent() : m_player;
        float clock = TimeBasedBase.m_timeGlobal;
        string wire = (code == "0" ? ToInvariantAngle(param) : param) + ";" + clock.ToString("R", CultureInfo.InvariantCulture);
        int turn = actor != null ? actor.m_currTurnCounter : 0;
        Relay("MACT|{match}|" + (fromComputer ? 1 : 0) + "|" + turn + "|" + code + "|" + wire, 3, () =>
        {
            if (actor == null) return;
            if (fromComputer)
            {
                ControlTarget.ForceUpdateAll();
                actor.DoPlayerAction(code, param);
            }
            else if (actor.m_arrowStatus == ArrowStatus.WaitShootAck)
            {
                // The human waited for the server's ack before playing his action, on the board as he aimed (the clock's setter refreshes the targets).
                TimeBasedBase.m_timeGlobal = clock;
                actor.DoPlayerAction(code, param);
                if (code != "0") actor.EnterArrowStatus(ArrowStatus.Blocked);
            }
        });
    }

    /// <summary>Sends a chat message of the local player (a ChatItemType; Forfeit leaves the match) or of the computer opponent (a ChatMessage).</summary>
    public void SendChatMessage(int msg, bool fromComputer)
    {
        if (!fromComputer && msg == (int)ChatItemType.Forfeit)
        {
            if (m_matchId != null) m_clientMatchmaking.MatchRequest<SeqAnswer>("MQUIT|" + m_matchId, 3, null, null);
            return;
        }
        Relay("MCHAT|{match}|" + (fromComputer ? 1 : 0) + "|" + msg, 3, () =>
        {
            if (fromComputer)
            {
                if (ManagerUIMain.instance != null) ManagerUIMain.instance.OpponentChatMessageReceived(msg);
            }
            else
            {
                ControlPlayerComputer computer = Opponent() as ControlPlayerComputer;
                if (computer != null) computer.ReceiveChatMessage(msg);
            }
        });
    }

    /// <summary>Match traffic of every frame: repeats a pending start, sends aim and power picks, polls and applies the opponent's events.</summary>
    private void UpdateMatch(float dt)
    {
        if (m_localRelays.Count > 0)
        {
            Action[] relays = m_localRelays.ToArray();
            m_localRelays.Clear();
            foreach (Action apply in relays) apply();
        }
        if (m_matchStarting)
        {
            m_matchStartElapsed += dt;
            if (m_matchStartElapsed >= m_matchStartWaitSeconds) { MatchStartFailed("E00"); return; }
            if (m_matchStartRepeat > 0f && (m_matchStartRepeat -= dt) <= 0f) SendMatchStart();
        }
        if (m_matchId == null || m_player == null) return;

        m_aimTimer += dt;
        if (m_aimTimer >= m_aimSendSeconds)
        {
            m_aimTimer = 0f;
            SendAims();
        }

        if (IsRemoteOpponent())
        {
            m_pollTimer += dt;
            if (m_pollTimer >= m_pollSeconds && !m_pollPending)
            {
                m_pollTimer = 0f;
                m_pollPending = true;
                string matchId = m_matchId;
                m_clientMatchmaking.MatchRequest<MatchPollAnswer>("MPOLL|" + matchId + "|" + m_lastSeq, 1, (MatchPollAnswer a) =>
                {
                    m_pollPending = false;
                    if (matchId != m_matchId || a.events == null) return;
                    foreach (MatchEvent e in a.events)
                    {
                        if (e.seq <= m_lastSeq) continue;
                        m_lastSeq = e.seq;
                        m_events.Enqueue(e);
                    }
                }, (string errorCode) => { m_pollPending = false; });
            }
            ApplyEvents();
        }
    }

    /// <summary>Sends the aim of the aiming player and the power the local player picked.</summary>
    private void SendAims()
    {
        ControlPlayerNetwork opponent = Opponent();
        if (IsRemoteOpponent())
        {
            float angle = m_player.GetAimingAngle();
            if (m_player.m_arrowStatus == ArrowStatus.Aiming && !(Mathf.Abs(angle - m_lastAimSent) < 0.5f))
            {
                m_lastAimSent = angle;
                Relay("MAIM|{match}|0|" + angle.ToString("0.##", CultureInfo.InvariantCulture), 1, null);
            }
            string power = m_player.m_currPowerAction != null ? m_player.m_currPowerAction.GetCode() : null;
            if (power != m_lastPowerSent)
            {
                m_lastPowerSent = power;
                if (power != null) Relay("MSEL|{match}|0|" + power, 3, null);
            }
        }
        else if (opponent != null && ManagerGame.instance != null && ManagerGame.instance.GetCurrPlayer() == opponent
                 && (opponent.m_arrowStatus == ArrowStatus.Resting || opponent.m_arrowStatus == ArrowStatus.Aiming))
        {
            // The computer opponent's aim reaches its visible arrow through the server.
            float angle = opponent.GetAimingAngle();
            if (!(Mathf.Abs(angle - m_lastComputerAimSent) < 0.5f))
            {
                m_lastComputerAimSent = angle;
                Relay("MAIM|{match}|1|" + angle.ToString("0.##", CultureInfo.InvariantCulture), 1, () => opponent.SetRemoteArrowAimDir(angle));
            }
        }
    }

    /// <summary>Applies the remote opponent's events in order; an action waits until his turn has begun on this device (the board settled).</summary>
    private void ApplyEvents()
    {
        ControlPlayerNetwork opponent = Opponent();
        while (m_events.Count > 0 && opponent != null)
        {
            MatchEvent e = m_events.Peek();
            bool hisTurn = ManagerGame.instance != null && ManagerGame.instance.GetCurrPlayer() == opponent && ManagerGame.instance.m_gameState == GameState.PlayerTurn;
            switch (e.type)
            {
                case "AIM":
                    float angle;
                    if (hisTurn && float.TryParse(e.data, NumberStyles.Float, CultureInfo.InvariantCulture, out angle)) opponent.SetRemoteArrowAimDir(angle);
                    break;
                case "SEL":
                    if (!hisTurn) return;
                    opponent.SetCurrPower(e.code);
                    break;
                case "ACT":
                    if (!hisTurn) return;
                    int cut = e.data.LastIndexOf(';');
                    float clock;
                    if (cut >= 0 && float.TryParse(e.data.Substring(cut + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out clock)) TimeBasedBase.m_timeGlobal = clock;
                    string param = cut >= 0 ? e.data.Substring(0, cut) : e.data;
                    ControlTarget.ForceUpdateAll();
                    if (!opponent.DoPlayerAction(e.code, e.code == "0" ? ToLocalAngle(param) : param)) return;
                    break;
                case "CHAT":
                    int msg;
                    if (int.TryParse(e.data, out msg) && ManagerUIMain.instance != null) ManagerUIMain.instance.OpponentChatMessageReceived(msg);
                    break;
                case "QUIT":
                    m_opponentHasQuit = true;
                    break;
            }
            m_events.Dequeue();
        }
    }

    // ********************
    // WIRE HELPERS
    // ********************

    /// <summary>JSON of obj as sent to the server: every character above 0x7E written as \uXXXX.</summary>
    public static string ToWireJson(object obj)
    {
        string json = JsonUtility.ToJson(obj);
        StringBuilder sb = null;
        for (int i = 0; i < json.Length; ++i)
        {
            char c = json[i];
            if (c > '\u007e')
            {
                if (sb == null) sb = new StringBuilder(json, 0, i, json.Length + 16);
                sb.Append("\\u").Append(((int)c).ToString("x4"));
            }
            else if (sb != null) sb.Append(c);
        }
        return sb != null ? sb.ToString() : json;
    }

    /// <summary>Reads a server answer's JSON; null when it is not valid.</summary>
    public static T FromWireJson<T>(string json) where T : class
    {
        try { return JsonUtility.FromJson<T>(json); }
        catch (Exception ex)
        {
            Console.LogError("Bad server answer (" + ex.Message + "): " + json);
            return null;
        }
    }

    /// <summary>Base64 of the text's UTF-8 (free text on the wire).</summary>
    public static string ToBase64(string text)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? string.Empty));
    }

    /// <summary>An angle written in this device's culture, rewritten in the invariant culture for the wire.</summary>
    private static string ToInvariantAngle(string angle)
    {
        float f;
        return float.TryParse(angle, NumberStyles.Float, CultureInfo.CurrentCulture, out f) ? f.ToString("R", CultureInfo.InvariantCulture) : angle;
    }

    /// <summary>An angle from the wire, written as this device's float.Parse reads it.</summary>
    private static string ToLocalAngle(string angle)
    {
        float f;
        return float.TryParse(angle, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f.ToString("R", CultureInfo.CurrentCulture) : angle;
    }
}
