/*
 * Drives the local player's player-versus-player matchmaking as a state machine polled through
 * UpdatePVPState. Each tick adds time to a timer. When the timer reaches a state-dependent
 * interval, the manager sends one request to the matchmaking client describing its state, the
 * opponent it wants and, while friends are being watched, the next window of ranked players. The
 * reply comes back through PVPRequestCallback, which updates player statuses and moves the state
 * machine on incoming challenges, acceptances and cancellations. EnterPVPState and LeavePVPState
 * reset tokens and flags on each transition, and the card picker decides whether ENTERING_GAME
 * proceeds or falls back to AVAILABLE.
 */
using UnityEngine;
using System.Collections.Generic;

public class ManagerPVP
{
    // current PVP state
    private PVPState m_currState = PVPState.UNAVAILABLE;

    private System.Collections.Generic.Dictionary<string, bool> m_friendsStatus = null;
    // Request player id
    private string m_requestedPlayerToken = null;
    /// <summary>
    /// m_requestingPlayerToken is the player who challenged us, m_requestedPlayerToken is the one
    /// we challenged, and m_opponentPlayerToken is set once a match is agreed;
    /// ResetCurrPVPOpponentToken clears all three.
    /// </summary>
    private string m_requestingPlayerToken = null;
    private string m_opponentPlayerToken = null;

    private ManagerNetwork m_manager = null;
    private ClientMatchmaking m_matchmakingPVP = null;
    private ClientPlayerProfile m_playerProfile = null;
    
    // Pvp Friends fixed size search windows
    private const int m_pvpFriendsWindowSize = 10;
    /// <summary>
    /// Start of the next window into the rankings list; it only grows, wraps through the modulo in
    /// GetCurrWindow, and is reset to 0 when status checks are toggled.
    /// </summary>
    private int m_pvpFriendsWindowIndex = 0;

    private const float m_requestTime = 5f;
    private const float m_requestTimeWaitOpponent = 2f;
    /// <summary>
    /// Polling intervals in seconds, chosen by GetRequestTime.
    /// </summary>
    private const float m_requestTimeCheckFriends = 1f;

    /// <summary>
    /// Counts time since the last request was sent; it is compared against GetRequestTime in
    /// UpdatePVPState.
    /// </summary>
    private float m_requestTimer = 0;

    // Set to true when app is viewing friends list and PVP is availbale (help conserve network traffic and allow consistency on other states)
    private bool m_isCheckingPlayers = false;

    /// <summary>
    /// Switched by TogglePVP; while false, UpdatePVPState sends nothing and replies are ignored.
    /// </summary>
    private bool m_isPVPActive = true;

    /// <summary>
    /// m_currGameToken identifies the current match. m_lastGameToken keeps it after leaving
    /// ENTERING_GAME or INGAME, so a repeated challenge carrying the same code is ignored.
    /// </summary>
    private int m_currGameToken = -1;
    private int m_lastGameToken = -1;
    private int m_opponentRequestCode = -1;

    /// <summary>
    /// Static, so it is shared by all instances; a new random value is drawn on each entry to
    /// CONNECTING_TO_PLAYER.
    /// </summary>
    private static int m_requestCode = 0;
    /// <summary>
    /// Null until the player answers a challenge; it is sent to the server as acceptChallange.
    /// </summary>
    public System.Nullable<bool> m_requestResponse = null;

    /// <summary>
    /// m_readyToEnterGame and m_chosenCardsToGame must both be true in ENTERING_GAME before the
    /// deck is confirmed; m_abortGame makes a later update show the timeout window and abort.
    /// </summary>
    private bool m_readyToEnterGame = false;
    private bool m_chosenCardsToGame = false;
    private bool m_abortGame = false;
    private bool m_showPvpRequestWindow = false;

    private Troschuetz.Random.StandardGenerator m_randGenerator = null;    

    public ManagerPVP(ManagerNetwork networkManager, ClientMatchmaking matchmakingClient, ClientPlayerProfile playerProfileClient)
    {
        m_manager = networkManager;
        m_matchmakingPVP = matchmakingClient;
        m_playerProfile = playerProfileClient;

        m_randGenerator = new Troschuetz.Random.StandardGenerator();
    }

    // State control messages
    public void RequestResponse(bool option)
    {
        // Declining only records the answer: the state stays WAIT_REQUEST_RESPONSE and the false
        // answer goes out on the next poll.
        m_requestResponse = option;

        if (option)
        {
            // Accepting makes the challenger the opponent and opens the card picker by entering
            // ENTERING_GAME.
            m_opponentPlayerToken = m_requestingPlayerToken;
            EnterPVPState(PVPState.ENTERING_GAME);
        }
    }

    public void AbortPVP()
    {
        if (IsInitialized())
        {
            EnterPVPState(PVPState.ABORTED);
        }
    }

    public void ResumePVP()
    {
        if (IsInitialized())
        {
            EnterPVPState(PVPState.AVAILABLE);
        }
    }

    private float GetRequestTime()
    {
        // While the friends list is watched, polling happens every second in any state. Otherwise
        // AVAILABLE, ENTERING_GAME and INGAME poll every 5 seconds and the other states every 2.
        if (m_isCheckingPlayers)
        {
            return m_requestTimeCheckFriends;
        }
        else
        {
            return (m_currState == PVPState.AVAILABLE ||
                m_currState == PVPState.ENTERING_GAME ||
                m_currState == PVPState.INGAME)
                ? m_requestTime
                : m_requestTimeWaitOpponent;
        }
    }

    public string GetCurrPVPOpponentToken()
    {
        return m_opponentPlayerToken;
    }

    public void ResetCurrPVPOpponentToken()
    {
        m_opponentPlayerToken = null;
        m_requestedPlayerToken = null;
        m_requestingPlayerToken = null;
    }

    public bool IsPVPAbort()
    {
        return m_abortGame;
    }

    public bool IsInitialized()
    {
        // PvP counts as initialized only while the matchmaking component is active, enabled and
        // initialized itself; AbortPVP, ResumePVP, RequestPVPMatch and status checks do nothing
        // otherwise.
        return m_matchmakingPVP != null && m_matchmakingPVP.isActiveAndEnabled && m_matchmakingPVP.IsInitialized();
    }

    private PlayerInfoRankings[] GetCurrWindow()
    {
        // Before player data loads, the window is null and the request then carries no opponent
        // list.
        if (!ManagerNetwork.m_isPlayerDataLoaded)
        {
            Console.LogWarning("Player data not yet loaded!");
            return null;
        }

        // The window holds at most 10 players and wraps around the rankings. For example, with 12
        // players and index 10 it returns entries 10, 11, 0 through 7, and the index moves to 20.
        // An empty rankings list gives an empty window, and the modulo is never reached.
        int numberOfEntries = Mathf.Min(m_pvpFriendsWindowSize, PlayerProfile.gameData.rankings.Count);
        PlayerInfoRankings[] currWindow = new PlayerInfoRankings[numberOfEntries];

        for (int i = 0; i < numberOfEntries; ++i)
        {
            currWindow[i] = PlayerProfile.gameData.rankings[(m_pvpFriendsWindowIndex + i) % PlayerProfile.gameData.rankings.Count];
        }

        m_pvpFriendsWindowIndex += numberOfEntries;

        return currWindow;
    }

    private void PVPRequest(bool playerStatus, string playerToken, PlayerInfoRankings[] opponentList = null,
            string opponentToken = null, int? requestCode = null, bool? acceptChallange = null)
    {
        if (IsInitialized())
        {
            string[] tokenList = null;

            // Only the tokens go to the server; the full records stay in opponentList so the reply
            // can set their status.
            if (opponentList != null)
            {
                tokenList = new string[opponentList.Length];
                for(int i = 0; i < opponentList.Length; ++i)
                {
                    tokenList[i] = opponentList[i].token;
                }
            }
            

            m_matchmakingPVP.PVPRequest(playerStatus, playerToken, tokenList, opponentToken, requestCode, acceptChallange
                , (string error) => {
                    Console.LogError("PVPRequest Error: " + error);
                    // A failed request marks the local player's PvP status as -1.
                    PlayerProfile.gameData.info.pvpStatus = -1;
                }                
                , (string[] availableOpponents, string[] unavailableOpponents, string requestingPlayer, int? rc, bool? challangeResponse) => {

                    // The reply arrays become sets for fast lookups, and a null array stays null.
                    System.Collections.Generic.HashSet<string> available = (availableOpponents != null) ?
                            new System.Collections.Generic.HashSet<string>(availableOpponents) : null;
                    System.Collections.Generic.HashSet<string> unavailable = (unavailableOpponents != null) ?
                            new System.Collections.Generic.HashSet<string>(unavailableOpponents) : null;

                    PVPRequestCallback(opponentList, available, unavailable, requestingPlayer, rc, challangeResponse);
                }
            );
        }
        else
        {
            Console.LogError("PVPRequest Error: No matchmaking client set!");
        }
    }

    private void PVPRequestCallback(PlayerInfoRankings[] opponentList,
        System.Collections.Generic.HashSet<string> availableOpponents = null, System.Collections.Generic.HashSet<string> unavailableOpponents = null,
        string requestingPlayer = null, int? requestCode = null, bool? challangeResponse = null)
    {
        // Check if PVP still ON
        if (!m_isPVPActive || !IsPVPUnlocked()) { return; }

        // Update PlayerStatus
        if (m_currState == PVPState.AVAILABLE) { PlayerProfile.gameData.info.pvpStatus = 1;}
        else { PlayerProfile.gameData.info.pvpStatus = 0; } // 0 = Unavailable

        // Update Opponents
        if (opponentList != null)
        {
            foreach (PlayerInfoRankings data in opponentList)
            {
                // Each player in the sent window gets 1 if reported available, 0 if unavailable,
                // otherwise -1; players outside the window keep their old status.
                if (availableOpponents != null && availableOpponents.Contains(data.token))
                {
                    data.pvpStatus = 1;
                }
                else if (unavailableOpponents != null && unavailableOpponents.Contains(data.token))
                {
                    data.pvpStatus = 0;
                }
                else
                {
                    data.pvpStatus = -1; // Probably doesn't have game installed or is not registered on PVP
                }
            }
        }

        // A non-null requestingPlayer is either a new challenge, a repeat during the wait, or,
        // while connecting, the answer of the player we challenged.
        if (requestingPlayer != null)
        {
            if (m_currState == PVPState.AVAILABLE)
            {
                // Request already handled
                if (requestCode != null && m_lastGameToken == requestCode) // Last won't be null, but can't garantee...
                {
                    return;
                }

                // New Request
                Console.Log("Received Request From: " + requestingPlayer);

                m_requestingPlayerToken = requestingPlayer;

                if (requestCode != null)
                {
                    // The challenger's code becomes this match's token, so both sides use the same
                    // number.
                    m_currGameToken = (int)requestCode;
                    m_opponentRequestCode = m_currGameToken;
                }

                // Entering WAIT_REQUEST_RESPONSE clears m_readyToEnterGame; it is set again below
                // once the challenger is found in the rankings.
                EnterPVPState(PVPState.WAIT_REQUEST_RESPONSE);

                // This stays true until the request window is actually shown, so later replies can
                // retry showing it.
                m_showPvpRequestWindow = true;
                PlayerInfoRankings opponent = null;
                foreach (PlayerInfoRankings player in PlayerProfile.gameData.rankings)
                {
                    if (requestingPlayer == player.token)
                    {
                        opponent = player; 
                        break;
                    }
                }

                if (opponent != null)
                {
                    if (ManagerUIMain.instance.SetupPVPRequest(opponent, isMyFriend: false))
                    {
                        m_showPvpRequestWindow = false;
                    }
                    m_readyToEnterGame = true;
                }
                else
                {
                    // An unknown challenger is fetched through the profile service and added to
                    // the rankings. The rankings are then searched again, and if the player is
                    // still missing or the lookup fails, the challenge is aborted.
                    CheckUnknownOpponentPVP(PlayerProfile.gameData.login, m_requestingPlayerToken, (List<PlayerInfoRankings> opponents) =>
                    {
                        foreach (PlayerInfoRankings player in PlayerProfile.gameData.rankings)
                        {
                            if (requestingPlayer == player.token)
                            {
                                opponent = player;
                                break;
                            }
                        }

                        if (opponent != null)
                        {
                            if (ManagerUIMain.instance.SetupPVPRequest(opponent, isMyFriend: false))
                            {
                                m_showPvpRequestWindow = false;
                            }
                            m_readyToEnterGame = true;
                        }
                        else
                        {
                            m_readyToEnterGame = false;
                            AbortPVP();
                        }
                    },
                    (string errorMsg) =>
                    {
                        Console.Log(errorMsg);
                        m_readyToEnterGame = false;
                        AbortPVP();

                    }
                    );
                }
            }
            else if (m_currState == PVPState.WAIT_REQUEST_RESPONSE)
            {
                PlayerInfoRankings opponent = null;
                foreach (PlayerInfoRankings player in PlayerProfile.gameData.rankings)
                {
                    if (requestingPlayer == player.token)
                    {
                        opponent = player;
                        break;
                    }
                }

                if (opponent != null)
                {
                    // Repeated replies during the wait retry showing the request window if it
                    // could not be shown earlier.
                    if (m_showPvpRequestWindow)
                    {
                        if (ManagerUIMain.instance.SetupPVPRequest(opponent, isMyFriend: false))
                        {
                            m_showPvpRequestWindow = false;
                        }
                    }

                    m_readyToEnterGame = true;
                }
            }                
            else if (m_currState == PVPState.CONNECTING_TO_PLAYER && m_requestedPlayerToken == requestingPlayer)
            {
                // Other player accepted

                m_showPvpRequestWindow = false;
                EnterPVPState(PVPState.ENTERING_GAME);
                m_requestingPlayerToken = requestingPlayer; // Technically not correct, but doesn't change result as is already implied
                m_opponentPlayerToken = requestingPlayer;

                // Always copy code from the other client
                if (requestCode != null)
                {
                    m_currGameToken = (int)requestCode;
                    m_opponentRequestCode = m_currGameToken;
                }

                // Records our own challenge as accepted, so later ENTERING_GAME polls send the
                // acceptance back.
                m_requestResponse = true;
            }
        }
        else if (requestingPlayer == null && m_currState == PVPState.WAIT_REQUEST_RESPONSE)
        {
            // other player cancelled
            m_showPvpRequestWindow = false;
            // Returning to AVAILABLE clears all opponent tokens and the recorded answer.
            EnterPVPState(PVPState.AVAILABLE);
        }

        // Check if game has started
        if (challangeResponse != null && challangeResponse != null)
        {
            // An accepted challenge makes the player we challenged the opponent and enters the
            // game unless one is already running. A refusal only matters while we are still
            // connecting, where it aborts and shows the timeout message.
            if (challangeResponse == true)
            {
                if (m_currState != PVPState.INGAME)
                {
                    Console.Log("Opponent Accepted Challenge!");

                    m_opponentPlayerToken = m_requestedPlayerToken; // opponent's player id set on requestID input

                    EnterPVPState(PVPState.ENTERING_GAME);
                }
            }
            else
            {
                if (m_currState == PVPState.CONNECTING_TO_PLAYER)
                {
                    AbortPVP();
                    ManagerUIMain.instance.TimeoutPvpRequest(Localization.Get("PlayerVersus_OpponentGaveUp"));

                    Console.Log("Challenge Not Accepted...");
                }
            }
        }

        // Leave inGame/Enter Game State
        if (requestingPlayer == null && challangeResponse == null)
        {
            // other player cancelled
            if (m_currState == PVPState.ENTERING_GAME)
            {
                // The abort itself happens in UpdatePVPState, once the timeout window can be
                // shown.
                m_abortGame = true;
            }
        }

        ScreenPVP.m_refreshFriendsList = true; // Always update friends in PVP! (They may enter/leave during checking)
    }

    public bool IsPVPUnlocked()
    {
        // Unlock is read from profile data each time; a pvpEnabled value of 0 or less stops both
        // polling and reply handling.
        return PlayerProfile.gameData.info.pvpEnabled > 0;
    }

    public void TogglePVP(bool option)
    {
        m_isPVPActive = option;
    }

    public void TogglePVPStatusCheck(bool option)
    {
        if (IsInitialized())
        {
            // Turning checks on forces a friends-list refresh only if PvP is active and the PvP
            // list screen is open. Either way, the window restarts at the first ranked player.
            if (option && m_isPVPActive && ManagerUIMain.instance.GetCurrUIState() == UIState.PVPList)
            {
                ScreenPVP.m_refreshFriendsList = true;
            }
            else if (option && !m_isPVPActive)
            {
                ScreenPVP.m_refreshFriendsList = false;
            }
            m_isCheckingPlayers = option; m_pvpFriendsWindowIndex = 0;
        }
    }

    public bool RequestPVPMatch(string opponentToken)
    {
        // A challenge can start only from AVAILABLE; otherwise nothing changes and false is
        // returned.
        if (IsInitialized() && m_currState == PVPState.AVAILABLE)
        {
            m_requestedPlayerToken = opponentToken;
            EnterPVPState(PVPState.CONNECTING_TO_PLAYER);
            return true;
        }
        else
        {
            return false;
        }
    }

    private void CheckUnknownOpponentPVP(PlayerLogin login, string opponentToken
        , GetOpponentsInfoOk callbackOk, PlayerProfileError callbackError)
    {
        if (m_playerProfile != null)
        {
            // Make update opponent list only contains unknown opponents
            PlayerInfoRankings player = PlayerProfile.gameData.GetPlayerFromRankings(opponentToken);

            // Only players missing from the rankings are fetched; a known player is passed
            // straight to callbackOk in a one-element list.
            if (player == null)
            {                
                m_playerProfile.GetOpponentsInfo(login.id, login.passcode, new string[] { opponentToken }, (List<PlayerInfoRankings> opponents) =>
                {
                    Console.Log("PVP Friend List Updated!");
                    foreach (PlayerInfoRankings newFriend in opponents)
                    {
                        // Set is friend to false
                        newFriend.isFriend = false;
                        PlayerProfile.gameData.AddPlayerToRankings(newFriend);

                        // Ensure is in server server list (no need to callback)
                        ManagerNetwork.instance.AddPVPFriend(newFriend.pvpId, false, (List<PlayerInfoRankings> newPVPFriends) => { }, (string error) => { });
                    }

                    if (callbackOk != null)
                    {
                        callbackOk(opponents);
                    }
                }
                , (string errorCode) =>
                {
                    Console.LogError("Request Matchmaking Server Error!: " + errorCode);
                    ManagerUIMain.instance.SetupTryConnection(true);

                    if (callbackError != null)
                    {
                        callbackError(errorCode);
                    }
                }
                , 3, string.Empty);
            }
            else if (callbackOk != null)
            {
                List<PlayerInfoRankings> list = new List<PlayerInfoRankings>();
                list.Add(player);
                callbackOk(list);
            }
        }
    }

    public void AddPVPFriend(PlayerLogin login, string playerPVPId, bool isFriend
        , AddPVPFriendOk callbackOk, PlayerProfileError callbackError)
    {
        if (!ManagerNetwork.m_isPlayerDataLoaded)
        {
            Console.LogWarning("Player data not yet loaded!");
            return;
        }

        if (m_playerProfile != null)
        {
            m_playerProfile.AddPVPFriend(g_Globals.m_gameVersion, login.id, login.passcode, playerPVPId, isFriend, (List<PlayerInfoRankings> newPVPFriends) =>
            {
                Console.Log("PVP Friend List Updated!");
                foreach (PlayerInfoRankings newFriend in newPVPFriends)
                {
                    PlayerProfile.gameData.AddPlayerToRankings(newFriend);
                }

                if (callbackOk != null)
                {
                    callbackOk(newPVPFriends);
                }
            }
            , (string errorCode) =>
            {
                Console.LogError("Add PVP Friend Error!: " + errorCode);
                // Errors containing "E04" skip the retry-connection window; all others show it.
                if (!errorCode.Contains("E04"))
                {
                    ManagerUIMain.instance.SetupTryConnection(true);
                }

                if (callbackError != null)
                {
                    callbackError(errorCode);
                }
            }
            , 3, string.Empty);
        }
        else
        {
            Console.LogError("Add PVP Friend Error: No playerProfile client set!");
        }
    }

    // State Machine
    // - Enter State Function
    public void EnterPVPState(PVPState nextState)
    {
        // Entering the current state again does nothing, so the timer and flags are not reset.
        if (m_currState == nextState) { return; }

        // LeavePVPState runs before m_currState changes, so it still sees the state being left.
        LeavePVPState(nextState);
        m_currState = nextState;

        float reqTime = GetRequestTime();
        // The timer is preset to the full interval, so the next UpdatePVPState sends the first
        // request for the new state at once.
        m_requestTimer = reqTime;

        switch (m_currState)
        {
            case PVPState.AVAILABLE:
                ResetCurrPVPOpponentToken();

                m_requestResponse = null;
                m_abortGame = false;                
                break;
            case PVPState.CONNECTING_TO_PLAYER:
                m_requestResponse = null;
                m_readyToEnterGame = true;

                // New request code for each request
                m_requestCode = m_randGenerator.Next();
                // m_requestCode is drawn fresh just above, and the match token follows it, so
                // later polls carry the same code.
                m_currGameToken = m_requestCode;

                break;
            case PVPState.WAIT_REQUEST_RESPONSE:
                m_requestResponse = null;
                m_readyToEnterGame = false;                
                break;
            case PVPState.ENTERING_GAME:
                m_chosenCardsToGame = false;
                // The picker callback either marks the cards as chosen, which lets UpdatePVPState
                // confirm the deck, or returns to AVAILABLE if the player backs out.
                ManagerUIMain.instance.SetupCardPicker(false, true, true, (bool result) =>
                {
                    if(result)
                    {
                        m_chosenCardsToGame = true;
                    }
                    else
                    {
                        EnterPVPState(PVPState.AVAILABLE);
                    }
                });
                break;
            case PVPState.INGAME:
                break;
            case PVPState.ABORTED:
                // Clearing the flag stops UpdatePVPState from aborting again; ABORTED then keeps
                // sending a refusal until ResumePVP.
                m_abortGame = false;
                break;
        }
    }

    // - Leave State Function
    public void LeavePVPState(PVPState nextState)
    {
        switch (m_currState)
        {
            case PVPState.ENTERING_GAME:
                // Keeping the token lets the callback ignore a repeated challenge for this match.
                // Moving between ENTERING_GAME and INGAME keeps the opponent; any other exit
                // clears it.
                m_lastGameToken = m_currGameToken;
                if (nextState != PVPState.INGAME)
                {
                    ResetCurrPVPOpponentToken();
                }
                break;
            case PVPState.INGAME:
                m_lastGameToken = m_currGameToken;
                if (nextState != PVPState.ENTERING_GAME)
                {
                    ResetCurrPVPOpponentToken();
                }
                break;
        }
    }

    // - Update Function
    public void UpdatePVPState(float deltaTime)
    {
        // Nothing runs until profile data with a player token exists.
        if (PlayerProfile.gameData == null || PlayerProfile.gameData.info.token == null) { return; }

        // Check if PVP ON, if so scan every T seconds for connection.
        if (!m_isPVPActive || !IsPVPUnlocked()) { return; }

        // Request times are state dependent
        float reqTime = GetRequestTime();

        m_requestTimer += deltaTime;

        // Abort PVP
        if (m_abortGame && ManagerUIMain.instance.TimeoutPvpRequest(Localization.Get("PlayerVersus_OpponentGaveUp")))
        {
            // The abort waits until TimeoutPvpRequest reports the window was shown, so it is
            // retried on each update until then.
            AbortPVP();
        }

        // Just pressed "Enter game" in the card picker to enter game
        if (m_currState == PVPState.ENTERING_GAME && m_chosenCardsToGame && m_readyToEnterGame)
        {
            // This confirmation is issued on every update while all three conditions hold.
            ManagerUIMain.instance.m_windowCardPicker.ConfirmDeckPlayStage(PlayerProfile.gameData.progress.GetStage(StageType.PvP), GameMode.OnlineMultiplayer);
        }

        if (m_requestTimer >= reqTime)
        {
            m_requestTimer = 0;
            // The friends' window moves on only with a request that sends it.
            PlayerInfoRankings[] window = m_isCheckingPlayers ? GetCurrWindow() : null;
            // Send periodic to matchmaking server
            switch (m_currState)
            {
                case PVPState.AVAILABLE:
                    {
                        // Only AVAILABLE reports the manager's availability; every other state
                        // reports the player as unavailable for new challenges.
                        bool isPVPAvailable = m_manager.IsPVPAvailable();
                        PVPRequest(isPVPAvailable, PlayerProfile.gameData.info.token, window);
                    }
                    break;
                case PVPState.CONNECTING_TO_PLAYER:
                    // While connecting, the request names the challenged player and carries our
                    // request code.
                    PVPRequest(false, PlayerProfile.gameData.info.token,window,
                        opponentToken: m_requestedPlayerToken, requestCode: m_requestCode);
                    break;
                case PVPState.WAIT_REQUEST_RESPONSE:
                    // While waiting, the player's answer is sent; it stays null until
                    // RequestResponse is called.
                    PVPRequest(false, PlayerProfile.gameData.info.token, window,
                        requestCode: null, acceptChallange: m_requestResponse);
                    break;
                case PVPState.ENTERING_GAME:
                case PVPState.INGAME:
                    // Entering and in a game, the opponent token, the shared match token and the
                    // answer are sent each interval.
                    PVPRequest(false, PlayerProfile.gameData.info.token, window,
                        opponentToken: m_requestedPlayerToken, requestCode: m_currGameToken, acceptChallange: m_requestResponse);
                    break;
                case PVPState.ABORTED:
                    // ABORTED keeps refusing at every interval until ResumePVP returns to
                    // AVAILABLE.
                    PVPRequest(false, PlayerProfile.gameData.info.token, window,
                        acceptChallange: false);
                    break;
            }
        }
    }
}

/// <summary>
/// PvP status of the local player.
/// </summary>
public enum PVPState
{
    /// <summary>
    /// This is the starting state; UpdatePVPState has no case for it, so nothing is sent until
    /// another state is entered.
    /// </summary>
    UNAVAILABLE,
    AVAILABLE,
    WAIT_REQUEST_RESPONSE,
    CONNECTING_TO_PLAYER,
    ENTERING_GAME,
    INGAME,
    ABORTED,
}
