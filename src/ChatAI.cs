/*
 * Drives a computer player's canned chat. The constructor draws two personas and a chaos factor at
 * random, which fix how often the computer speaks and what it says. UpdateChatAI is called with
 * elapsed time. It maps the game state to a ChatContext, and when nothing is queued and the wait
 * deadline has passed, asks GetActiveMessage for a message and a compose delay; a later call sends
 * it once that delay passes. ReceiveOpponentMessage can overwrite the queued message with a reply
 * from GetResponseMessage. Both pickers roll a persona-based chance, look up a list by tone and by
 * context or incoming message, and pick one entry with SelectMessageIndex. All deadlines are
 * readings of m_chatMessageTimer, which only advances in game.
 */
using UnityEngine;
using System.Linq;

public class ChatAI
{
  //=========================
  // External References
  //=========================
  public ControlPlayerComputer m_player; //Player that owns this computer
  public ChatPersona_A m_chatPersonaA; //Personality the computer uses to choose when it will send messages
  public ChatPersona_B m_chatPersonaB; //Personality the computer uses to choose what it says in the messages
  /// <summary>
  /// Sets the exponent in SelectMessageIndex: 0 sharpens the bias toward the first option of a
  /// list, 1 flattens it toward an even spread.
  /// </summary>
  public float m_chatChaosFactor; //0: Very limited variety in intro / response messages, 1: Messages will have higher degree of randomness
  //-------------------------
  //=========================

  //=========================
  // Attributes
  //=========================
  private ChatContext m_currChatContext; //Context relevant to current state of the game

  /// <summary>
  /// m_waitTime, m_nextChatMessageTime and m_lastChatMessageTime are absolute readings of this
  /// timer, not durations.
  /// </summary>
  private float m_chatMessageTimer; //Timer used for spacing out messages

  private ChatMessage m_nextChatMessage; //Coming up next
  private ChatMessage m_lastChatMessage; //Just sent
  /// <summary>
  /// Only meaningful while m_nextChatMessage is not Null; it is the timer at selection plus the
  /// compose delay returned by the picker.
  /// </summary>
  private float m_nextChatMessageTime; //Value of m_chatMessageTimer where the next message will be sent
  /// <summary>
  /// Starts at 0, so before the first send the elapsed balloon time in the pickers equals the whole
  /// timer, and no balloon time is added.
  /// </summary>
  private float m_lastChatMessageTime; //Value of m_chatMessageTimer where the last message was actually sent
  /// <summary>
  /// Compared against m_chatMessageTimer as a deadline; setting it to zero lets the next selection
  /// check pass at once.
  /// </summary>
  private float m_waitTime; //Time to wait where we won't send any new chat messages
  /// <summary>
  /// Set per ChatPersona_A in the constructor; a fresh value between min and max is drawn after
  /// every selection attempt and every send.
  /// </summary>
  private float m_maxWaitTime; //Max Value for random wait time
  private float m_minWaitTime; //Min Value for random wait time
  /// <summary>
  /// Unprompted messages take 2.5 to 4 seconds before any remaining balloon time is added.
  /// </summary>
  private float m_maxComposeMessageTime; //Time it takes to compose a message
  private float m_minComposeMessageTime;
  /// <summary>
  /// Replies use the shorter range of 1 to 3 seconds.
  /// </summary>
  private float m_maxComposeResponseMessageTime; //Time it takes to compose a response to an opponent message
  private float m_minComposeResponseMessageTime;
  private float m_maxMessageTimeout; //For a bit after a chat message is sent, no new chat messages will be composed
  private float m_minMessageTimeout;
  /// <summary>
  /// Counts down only in game and may go below zero; WaitForMessage reports true while it is still
  /// positive.
  /// </summary>
  private float m_messageTimeout;

  private ChatMessage m_lastOpponentChatMessage; //Last message computer received
  private float m_lastOpponentChatMessageTime;
  //-------------------------
  //=========================

  //=========================
  // Constructors
  //=========================
  public ChatAI(ControlPlayerComputer player, float difficultyLevel)
  {
    m_player = player;

    // The casts below rely on the enum values running from 0 without gaps; the int overload of
    // Random.Range excludes its upper bound, so every value can be drawn.
    int numPersonalitiesA = System.Enum.GetValues(typeof(ChatPersona_A)).Length;
    int numPersonalitiesB = System.Enum.GetValues(typeof(ChatPersona_B)).Length;

    m_chatPersonaA = (ChatPersona_A)Random.Range(0, numPersonalitiesA);
    m_chatPersonaB = (ChatPersona_B)Random.Range(0, numPersonalitiesB);

    // The float overload includes both ends, so the chaos factor can be exactly 0 or 1.
    m_chatChaosFactor = Random.Range(0.0f, 1.0f);

    // With the timer and m_waitTime both at zero, the first update with nothing queued makes a
    // selection attempt straight away.
    m_chatMessageTimer = 0.00f;
    m_waitTime = 0.00f;
    m_nextChatMessageTime = 0.0f;
    m_lastChatMessageTime = 0.0f;

    m_maxComposeMessageTime = 4.0f;
    m_minComposeMessageTime = 2.5f;
    m_messageTimeout = 0.0f;
    m_maxComposeResponseMessageTime = 3.0f;
    m_minComposeResponseMessageTime = 1.0f;

    m_maxMessageTimeout = 5.0f;
    m_minMessageTimeout = 2.0f;

    // Starting Null puts UpdateChatAI in its selection branch rather than its send branch.
    m_nextChatMessage = ChatMessage.Null;
    // Sets the pause range between attempts. Quiet waits 6 to 12 seconds, Active and Responsive 4
    // to 6, Chatter 2.5 to 5, and Random spans the widest range, 2.5 to 12.
    switch(m_chatPersonaA)
    {
      case ChatPersona_A.Active:
        m_minWaitTime = 4.0f;  
        m_maxWaitTime = 6.0f;
        break;
      case ChatPersona_A.Chatter:
        m_minWaitTime = 2.5f;  
        m_maxWaitTime = 5.0f;
        break;
      case ChatPersona_A.Quiet:
        m_minWaitTime = 6.0f;  
        m_maxWaitTime = 12.0f;
        break;
      case ChatPersona_A.Responsive:
        m_minWaitTime = 4.0f;  
        m_maxWaitTime = 6.0f;
        break;
      case ChatPersona_A.Random:
        m_minWaitTime = 2.5f;  
        m_maxWaitTime = 12.0f;
        break;
    }

    Console.Log("Computer Chat Persona: " + m_chatPersonaA + " " + m_chatPersonaB + " Chaos Factor: " + m_chatChaosFactor);
  }
  //-------------------------
  //=========================

  //=========================
  // Methods
  //=========================
  public string GetName()
  {
    // E.g. persona Chatter, tone Evil and chaos 0.372 give "Chatter Evil Chaos: 0.37".
    return m_chatPersonaA + " " + m_chatPersonaB + " Chaos: " + m_chatChaosFactor.ToString("0.00");
  }

  /// <summary>
  /// Returns true while the post-send timeout is still positive or a message is queued but not yet
  /// sent; it returns false only when both are clear.
  /// </summary>
  public bool WaitForMessage()
  {
    if(m_messageTimeout > 0.0f || m_nextChatMessage != ChatMessage.Null)
    {
      return true;
    }
    return false;
  }

  /// <summary>
  /// Each call first refreshes the context, then either selects a message or sends the queued one,
  /// never both in the same call.
  /// </summary>
  public void UpdateChatAI(float dt)
  {
    if(ManagerUIMain.instance.GetCurrUIState() == UIState.InGame)
    {
      m_chatMessageTimer += dt; //Chat timer should run all the time while we are in a game
      // Because the timeout only drains in game, WaitForMessage keeps its last answer while the UI
      // is elsewhere.
      m_messageTimeout -= dt;
    }

    GameState gameState = ManagerGame.instance.m_gameState;
    ControlPlayer currPlayer = ManagerGame.instance.GetCurrPlayer();
    
    // Starting as Null means states not matched below, and the early exit in WaitSimulation, yield
    // the Null context.
    ChatContext chatContext = ChatContext.Null;
    //Get context related to game state
    switch(gameState)
    {
      case GameState.RoundAnnounce:
        // Round 1 gives GameStart, but the dead-colour checks after it run regardless and replace
        // it when either side has three or more dead colours; other rounds with neither stay Null.
        if(ManagerGame.instance.m_currRound == 1)
        {
          chatContext = ChatContext.GameStart;
        }

        // Both checks are made from the current player's side, not m_player's. Dead colours on the
        // current player's opponent give LastRoundVictory, on the current player LastRoundDefeat,
        // and the opponent check wins when both hold.
        if(currPlayer.m_opponentPlayer.m_score.GetDeadColors() >= 3)
        {
          chatContext = ChatContext.LastRoundVictory;
        }
        else if(currPlayer.m_score.GetDeadColors() >= 3)
        {
          chatContext = ChatContext.LastRoundDefeat;
        }
        break;
      case GameState.PlayerAnnounce:
        // The context depends only on whose turn is being announced: the computer's own or the
        // opponent's.
        if(currPlayer == m_player)
        {
          chatContext = ChatContext.ComputerRoundStart;
        }
        else
        {
          chatContext = ChatContext.OpponentRoundStart;
        }
        break;
      case GameState.PlayerTurn:
        // On the computer's own turn the context is Null, which also stops GetResponseMessage from
        // replying.
        if(currPlayer != m_player)
        {
          chatContext = ChatContext.OpponentAim;
        }
        else
        {
          chatContext = ChatContext.Null;
        }
        break;
      case GameState.WaitSimulation:
        // After-move contexts are chosen only once the last action code is "0" and the player is
        // not continuing; otherwise the context stays Null.
        if(currPlayer.GetLastActionCode() != "0" || currPlayer.KeepPlaying())
        {
          break;
        }
        else
        {
          if(currPlayer == m_player)
          {
            //Did we miss?
            if(m_player.m_missedAiming)
            {
              // A missed aim takes precedence over the score classification.
              chatContext = ChatContext.ComputerAfterMoveMiss;
            }
            //If it was my move, what was the score quality of the move I just made
            else
            {
              int score = m_player.m_score.GetCurrRoundPoints();
              // Thresholds are inclusive. A quality of 2.0 or more is good, 0.25 or less is bad,
              // and anything between is ok; e.g. 1.0 gives ComputerAfterMoveOk.
              float scoreQuality = ComputerAI.GetScoreQuality(score);
              if(scoreQuality >= 2.0f)
              {
                chatContext = ChatContext.ComputerAfterMoveGood;
              }
              else if(scoreQuality <= 0.25f)
              {
                chatContext = ChatContext.ComputerAfterMoveBad;
              }
              else
              {
                chatContext = ChatContext.ComputerAfterMoveOk;
              }
            }
          }
          else
          {
            //Get the quality of the move, that is bad for me
            int score = currPlayer.m_score.GetCurrRoundPoints();
            // The same thresholds classify the opponent's move, using the current player's round
            // points.
            float scoreQuality = ComputerAI.GetScoreQuality(score);
            if(scoreQuality >= 2.0f)
            {
              chatContext = ChatContext.OpponentAfterMoveGood;
            }
            else if(scoreQuality <= 0.25f)
            {
              chatContext = ChatContext.OpponentAfterMoveBad;
            }
            else
            {
              chatContext = ChatContext.OpponentAfterMoveOk;
            }
          }
        }
        
        break;
      default:
        chatContext = ChatContext.Null;
        break;
    }

    //Switch to the new context when it changes
    if(ManagerUIMain.instance.m_managerHUD.AllowSendMsg(1) && chatContext != m_currChatContext)
    {
      // The new context is only adopted when the HUD allows sending; otherwise the old one stays
      // and is compared again on the next call. Zeroing m_waitTime lets the selection branch run
      // in this same call if nothing is queued.
      m_currChatContext = chatContext;
      m_waitTime = 0.0f;
    }

    //Used for checking if we are present to send a message, based on context and message priority
    if(m_nextChatMessage == ChatMessage.Null && m_waitTime <= m_chatMessageTimer)
    {
      // Selection branch: it runs only when nothing is queued and the wait deadline has passed,
      // and it uses the stored context, not the one just computed.
      float composeTime = 0.0f;
      ChatMessage message = GetActiveMessage(m_currChatContext, out composeTime);
      if(message != ChatMessage.Null)
      {
        m_nextChatMessage = message; //Prepare new message to send
        // The message goes out once the timer passes this deadline; e.g. timer 10 plus compose 3.2
        // sends at 13.2.
        m_nextChatMessageTime = m_chatMessageTimer + composeTime;
      }
      // The next attempt is scheduled even when no message was chosen, so a failed chance roll
      // still costs a full wait; e.g. Quiet at timer 10 tries again between 16 and 22.
      m_waitTime = m_chatMessageTimer + Random.Range(m_minWaitTime, m_maxWaitTime); //Set next time to send chat message
    }
    else if(m_nextChatMessage != ChatMessage.Null && m_nextChatMessageTime <= m_chatMessageTimer)
    {
      //Send the message
      if(ManagerGame.instance.m_gameMode == GameMode.OnlineMultiplayer)
      {
        // Send branch: in online multiplayer the message goes through the network manager as an
        // int. In other modes it is handed as an int to the local UI's
        // OpponentChatMessageReceived.
        ManagerNetwork.instance.SendChatMessage((int)m_nextChatMessage, true);
      }
      else
      {
        ManagerUIMain.instance.OpponentChatMessageReceived((int)m_nextChatMessage);
      }

      // Starts the 2 to 5 second timeout during which WaitForMessage stays true.
      m_messageTimeout = Random.Range(m_minMessageTimeout, m_maxMessageTimeout);
      m_lastChatMessage = m_nextChatMessage;
      m_lastChatMessageTime = m_chatMessageTimer;
      // Clearing the slot lets the selection branch run again once the new m_waitTime passes.
      m_nextChatMessage = ChatMessage.Null;

      //Extend time based on chat balloon time...
      float elapsedChatBalloonTime = Mathf.Abs(m_lastChatMessageTime - m_chatMessageTimer);
      // m_lastChatMessageTime was just set to the timer, so the elapsed time is zero. The full
      // balloon duration is therefore added, except in the GameStart context, where nothing is
      // added.
      float totalChatBalloonTime = (m_currChatContext == ChatContext.GameStart) ? 0.0f : Mathf.Max(BalloonInGameChat.GetChatBalloonDuration() - elapsedChatBalloonTime, 0.0f);
      // E.g. with a balloon duration of 3 and a drawn wait of 5, the next attempt comes 8 seconds
      // after this send.
      m_waitTime = m_chatMessageTimer + totalChatBalloonTime + Random.Range(m_minWaitTime, m_maxWaitTime); //Set next time to send chat message
    }
  }

  /// <summary>
  /// Records the incoming message and may queue a reply. A reply replaces any message already
  /// queued, along with its deadline; with no reply, the queue is left as it was.
  /// </summary>
  public void ReceiveOpponentMessage(ChatMessage message)
  {
    m_lastOpponentChatMessage = message;
    m_lastOpponentChatMessageTime = m_chatMessageTimer;
    
    float waitTime = 0.0f;
    ChatMessage chatMessage = GetResponseMessage(message, out waitTime);
    if(chatMessage != ChatMessage.Null)//Prepare to send chat message
    {
      m_nextChatMessage = chatMessage;
      m_nextChatMessageTime = m_chatMessageTimer + waitTime;
      m_waitTime = 0.0f;
    }
  }

  /// <summary>
  /// Returns an index drawn from weights that fall with position, so earlier entries are always
  /// likelier. Callers only pass non-empty arrays, and one entry always yields index 0.
  /// </summary>
  private int SelectMessageIndex(ChatMessage[] messages)
  {
    //Represent chat messages in a pseudo dirichlet probability function
    float[] messageChances = new float[messages.Length];
    float messageProbabilityFactor = 1.0f/messages.Length;
    for(int i = 0; i < messageChances.Length; i++)
    {
      // The linear weights are 1 - i/n; for n = 3 they are 1, 0.667 and 0.333, and all stay
      // positive because i < n.
      messageChances[i] = 1.0f - (i * messageProbabilityFactor);
    }

    //Normalize
    float total = messageChances.Sum();
    for(int i = 0; i < messageChances.Length; i++)
    {
      float avg = messageChances[i]/total;
      // Raises each normalized weight to a power between 2 (chaos 0) and 0.5 (chaos 1). For n = 3,
      // normalized weights 0.5, 0.333 and 0.167 become 0.643, 0.286 and 0.071 at chaos 0, and
      // 0.418, 0.341 and 0.241 at chaos 1, after renormalizing.
      avg = Mathf.Pow(avg, Mathf.Lerp(2.0f, 0.5f, m_chatChaosFactor));
      messageChances[i] = avg;
    }

    //Renormalize
    total = messageChances.Sum();
    for(int i = 0; i < messageChances.Length; i++)
    {
      messageChances[i] = messageChances[i]/total;
    }

    // Walks the cumulative weights until one exceeds the pick. The pick may be exactly 1.0, and if
    // no sum exceeds it, index 0 is returned.
    int selectedIndex = 0;
    float sum = 0.0f;
    float randomPick = Random.Range(0.0f, 1.0f);
    for(int i = 0; i < messageChances.Length; i++)
    {
      sum += messageChances[i];
      if(randomPick < sum)
      {
        selectedIndex = i;
        break;
      }
    }

    return selectedIndex;
  }

  /// <summary>
  /// Returns Null with messageTime 0 when the context is Null, the chance roll fails, or the tone's
  /// table has no list for the incoming message.
  /// </summary>
  private ChatMessage GetResponseMessage(ChatMessage opponentMessage, out float messageTime)
  {
    messageTime = 0.0f;
    
    ChatMessage chatMessage = ChatMessage.Null;

    if(m_currChatContext == ChatContext.Null)
    {
      return chatMessage;
    }

    float selectChanceA = 0.0f;
    // Reply chances differ from the unprompted ones: Responsive replies 60% of the time but starts
    // chats only 10%, and Random draws a fresh chance on every call.
    switch(m_chatPersonaA)
    {
      case ChatPersona_A.Active:
        selectChanceA = 0.4f;
        break;
      case ChatPersona_A.Responsive:
        selectChanceA = 0.6f;
        break;
      case ChatPersona_A.Quiet:
        selectChanceA = 0.1f;
        break;
      case ChatPersona_A.Chatter:
        selectChanceA = 0.7f;
        break;
      case ChatPersona_A.Random:
        selectChanceA = Random.Range(0.1f, 0.6f);
        break;
    }

    bool selectResponse = (Random.Range(0.0f, 1.0f) < selectChanceA);

    ChatMessage[] responseOptions = null;
    if(selectResponse)
    {
      //Need to select type of message based on evil good personality type
      //Evil, Good, Neutral
      switch(m_chatPersonaB)
      {
        // Each tone maps every listed opponent message to its own list, ordered so earlier entries
        // are likelier; a message not listed leaves the list null.
        case ChatPersona_B.Evil:
          switch(opponentMessage)
          {
            case ChatMessage.GoodGame:
              responseOptions = new ChatMessage[4] { ChatMessage.GoodLuck, ChatMessage.Wow, ChatMessage.Sorry, ChatMessage.Thanks };
              break;
            case ChatMessage.Hello:
              responseOptions = new ChatMessage[2] { ChatMessage.GoodLuck, ChatMessage.Hello };
              break;
            case ChatMessage.Thanks:
              responseOptions = new ChatMessage[3] { ChatMessage.Wow, ChatMessage.Thanks, ChatMessage.GoodGame };
              break;
            case ChatMessage.WellPlayed:
              responseOptions = new ChatMessage[3] { ChatMessage.Thanks, ChatMessage.Hello, ChatMessage.GoodLuck };
              break;
            case ChatMessage.WatchThis:
              responseOptions = new ChatMessage[3] { ChatMessage.Wow, ChatMessage.Hello, ChatMessage.Sorry };
              break;
            case ChatMessage.MyTurn:
              responseOptions = new ChatMessage[3] { ChatMessage.Sorry, ChatMessage.Wow, ChatMessage.Thanks };
              break;
            case ChatMessage.Oops:
              responseOptions = new ChatMessage[4] { ChatMessage.Thanks, ChatMessage.GoodGame, ChatMessage.WellPlayed, ChatMessage.Wow };
              break;
            case ChatMessage.Sorry:
              responseOptions = new ChatMessage[3] { ChatMessage.Hello, ChatMessage.Thanks, ChatMessage.Sorry };
              break;
            case ChatMessage.Wow:
              responseOptions = new ChatMessage[2] { ChatMessage.Wow, ChatMessage.Hello };
              break;
            case ChatMessage.GoodLuck:
              responseOptions = new ChatMessage[2] { ChatMessage.WatchThis, ChatMessage.Thanks };
              break;
          }
          break;
        case ChatPersona_B.Good:
          switch(opponentMessage)
          {
            case ChatMessage.GoodGame:
              responseOptions = new ChatMessage[2] { ChatMessage.GoodGame, ChatMessage.WellPlayed };
              break;
            case ChatMessage.Hello:
              responseOptions = new ChatMessage[2] { ChatMessage.Hello, ChatMessage.GoodLuck };
              break;
            case ChatMessage.Thanks:
              responseOptions = new ChatMessage[3] { ChatMessage.Thanks, ChatMessage.Oops, ChatMessage.Wow };
              break;
            case ChatMessage.WellPlayed:
              responseOptions = new ChatMessage[3] { ChatMessage.Thanks, ChatMessage.GoodGame, ChatMessage.GoodLuck };
              break;
            case ChatMessage.WatchThis:
              responseOptions = new ChatMessage[2] { ChatMessage.Wow, ChatMessage.GoodLuck };
              break;
            case ChatMessage.MyTurn:
              responseOptions = new ChatMessage[1] { ChatMessage.GoodLuck };
              break;
            case ChatMessage.Oops:
              responseOptions = new ChatMessage[3] { ChatMessage.Sorry, ChatMessage.MyTurn, ChatMessage.Hello };
              break;
            case ChatMessage.Sorry:
              responseOptions = new ChatMessage[3] { ChatMessage.Thanks, ChatMessage.MyTurn, ChatMessage.Hello };
              break;
            case ChatMessage.Wow:
              responseOptions = new ChatMessage[2] { ChatMessage.Wow, ChatMessage.Hello };
              break;
            case ChatMessage.GoodLuck:
              responseOptions = new ChatMessage[2] { ChatMessage.Thanks, ChatMessage.GoodLuck };
              break;
          }
          break;
        case ChatPersona_B.Neutral:
          switch(opponentMessage)
          {
            case ChatMessage.GoodGame:
              responseOptions = new ChatMessage[4] { ChatMessage.GoodGame, ChatMessage.Thanks, ChatMessage.WellPlayed, ChatMessage.Hello };
              break;
            case ChatMessage.Hello:
              responseOptions = new ChatMessage[3] { ChatMessage.Hello, ChatMessage.GoodGame, ChatMessage.GoodLuck };
              break;
            case ChatMessage.Thanks:
              responseOptions = new ChatMessage[3] { ChatMessage.Thanks, ChatMessage.Oops, ChatMessage.Hello };
              break;
            case ChatMessage.WellPlayed:
              responseOptions = new ChatMessage[3] { ChatMessage.Thanks, ChatMessage.GoodGame, ChatMessage.Sorry };
              break;
            case ChatMessage.WatchThis:
              responseOptions = new ChatMessage[4] { ChatMessage.Wow, ChatMessage.GoodGame, ChatMessage.Hello, ChatMessage.WatchThis };
              break;
            case ChatMessage.MyTurn:
              responseOptions = new ChatMessage[1] { ChatMessage.GoodLuck };
              break;
            case ChatMessage.Oops:
              responseOptions = new ChatMessage[5] { ChatMessage.Thanks, ChatMessage.MyTurn, ChatMessage.Sorry, ChatMessage.GoodLuck, ChatMessage.WatchThis };
              break;
            case ChatMessage.Sorry:
              responseOptions = new ChatMessage[4] { ChatMessage.GoodGame, ChatMessage.MyTurn, ChatMessage.Thanks, ChatMessage.GoodLuck };
              break;
            case ChatMessage.Wow:
              responseOptions = new ChatMessage[3] { ChatMessage.Wow, ChatMessage.GoodGame, ChatMessage.GoodLuck };
              break;
            case ChatMessage.GoodLuck:
              responseOptions = new ChatMessage[3] { ChatMessage.Thanks, ChatMessage.GoodLuck, ChatMessage.GoodGame };
              break;
          }
          break;
      }

      // The check ensures SelectMessageIndex always gets at least one entry.
      if(responseOptions != null && responseOptions.Length > 0)
      {
        //Find the index based on chaos factor and some randomness
        int selectIndex = SelectMessageIndex(responseOptions); 
        chatMessage = responseOptions[selectIndex];

        // The delay is 1 to 3 seconds plus whatever remains of the last sent message's balloon.
        // E.g. a 4 second balloon sent 1.5 seconds ago adds 2.5; in the GameStart context nothing
        // is added.
        float elapsedChatBalloonTime = Mathf.Abs(m_lastChatMessageTime - m_chatMessageTimer);
        float totalChatBalloonTime = (m_currChatContext == ChatContext.GameStart) ? 0.0f : Mathf.Max(BalloonInGameChat.GetChatBalloonDuration() - elapsedChatBalloonTime, 0.0f);
        messageTime = Random.Range(m_minComposeResponseMessageTime, m_maxComposeResponseMessageTime) + totalChatBalloonTime;
      }
    }

    return chatMessage;
  }

  /// <summary>
  /// Returns Null with messageTime 0 when the chance roll fails or the context has no entries for
  /// the tone.
  /// </summary>
  private ChatMessage GetActiveMessage(ChatContext context, out float messageTime)
  {
    messageTime = 0.0f;

    ChatMessage chatMessage = ChatMessage.Null;
    
    float selectChanceA = 0.0f;
    switch(m_chatPersonaA)
    {
      case ChatPersona_A.Active:
        selectChanceA = 0.4f;
        break;
      case ChatPersona_A.Responsive:
        selectChanceA = 0.1f;
        break;
      case ChatPersona_A.Quiet:
        selectChanceA = 0.05f;
        break;
      case ChatPersona_A.Chatter:
        selectChanceA = 0.6f;
        break;
      case ChatPersona_A.Random:
        selectChanceA = Random.Range(0.1f, 0.6f);
        break;
    }

    // GameStart doubles the chance: Chatter's 0.6 becomes 1.2 and always passes, Active's 0.4
    // becomes 0.8, and Quiet's 0.05 becomes 0.1.
    if(context == ChatContext.GameStart)
    {
      selectChanceA *= 2.0f;
    }

    bool selectResponse = (Random.Range(0.0f, 1.0f) < selectChanceA);

    ChatMessage[] responseOptions = null;
    if(selectResponse)
    {
      //Need to select type of message based on evil good personality type
      //Evil, Good, Neutral
      switch(m_chatPersonaB)
      {
        // Empty lists mark contexts where a tone never speaks, e.g. OpponentAim for every tone and
        // ComputerAfterMoveOk for Good and Neutral. The Null context has no case and also yields
        // nothing.
        case ChatPersona_B.Evil:
          switch(context)
          {
            case ChatContext.GameStart:
              responseOptions = new ChatMessage[3] { ChatMessage.Wow, ChatMessage.Hello, ChatMessage.Sorry };
              break;
            case ChatContext.ComputerRoundStart:
              responseOptions = new ChatMessage[3] { ChatMessage.WatchThis, ChatMessage.MyTurn, ChatMessage.GoodLuck };
              break;
            case ChatContext.OpponentRoundStart:
              responseOptions = new ChatMessage[2] { ChatMessage.Wow, ChatMessage.GoodLuck };
              break;
            case ChatContext.OpponentAim:
              responseOptions = new ChatMessage[0] { };
              break;
            case ChatContext.ComputerAfterMoveMiss:
              responseOptions = new ChatMessage[2] { ChatMessage.Oops, ChatMessage.Wow };
              break;
            case ChatContext.ComputerAfterMoveBad:
              responseOptions = new ChatMessage[2] { ChatMessage.Wow, ChatMessage.Oops };
              break;
            case ChatContext.ComputerAfterMoveOk:
              responseOptions = new ChatMessage[2] { ChatMessage.GoodLuck, ChatMessage.Hello };
              break;
            case ChatContext.ComputerAfterMoveGood:
              responseOptions = new ChatMessage[3] { ChatMessage.Sorry, ChatMessage.WatchThis, ChatMessage.GoodLuck };
              break;
            case ChatContext.OpponentAfterMoveBad:
              responseOptions = new ChatMessage[4] { ChatMessage.Thanks, ChatMessage.Wow, ChatMessage.WellPlayed, ChatMessage.MyTurn };
              break;
            case ChatContext.OpponentAfterMoveOk:
              responseOptions = new ChatMessage[3] { ChatMessage.MyTurn, ChatMessage.Hello, ChatMessage.GoodGame };
              break;
            case ChatContext.OpponentAfterMoveGood:
              responseOptions = new ChatMessage[3] { ChatMessage.GoodGame, ChatMessage.WellPlayed, ChatMessage.MyTurn };
              break;
            case ChatContext.LastRoundVictory:
              responseOptions = new ChatMessage[3] { ChatMessage.Sorry, ChatMessage.Thanks, ChatMessage.GoodGame };
              break;
            case ChatContext.LastRoundDefeat:
              responseOptions = new ChatMessage[3] { ChatMessage.Oops, ChatMessage.Wow, ChatMessage.Hello };
              break;
          }
          break;
        case ChatPersona_B.Good:
          switch(context)
          {
            case ChatContext.GameStart:
              responseOptions = new ChatMessage[2] { ChatMessage.GoodLuck, ChatMessage.Hello };
              break;
            case ChatContext.ComputerRoundStart:
              responseOptions = new ChatMessage[2] { ChatMessage.Hello, ChatMessage.MyTurn };
              break;
            case ChatContext.OpponentRoundStart:
              responseOptions = new ChatMessage[0] { };
              break;
            case ChatContext.OpponentAim:
              responseOptions = new ChatMessage[0] { };
              break;
            case ChatContext.ComputerAfterMoveMiss:
              responseOptions = new ChatMessage[1] { ChatMessage.Oops };
              break;
            case ChatContext.ComputerAfterMoveBad:
              responseOptions = new ChatMessage[3] { ChatMessage.Oops, ChatMessage.GoodGame, ChatMessage.Hello };
              break;
            case ChatContext.ComputerAfterMoveOk:
              responseOptions = new ChatMessage[0] { };
              break;
            case ChatContext.ComputerAfterMoveGood:
              responseOptions = new ChatMessage[1] { ChatMessage.Wow };
              break;
            case ChatContext.OpponentAfterMoveBad:
              responseOptions = new ChatMessage[2] { ChatMessage.Hello, ChatMessage.Sorry };
              break;
            case ChatContext.OpponentAfterMoveOk:
              responseOptions = new ChatMessage[1] { ChatMessage.GoodGame };
              break;
            case ChatContext.OpponentAfterMoveGood:
              responseOptions = new ChatMessage[3] { ChatMessage.WellPlayed, ChatMessage.Wow, ChatMessage.GoodGame };
              break;
            case ChatContext.LastRoundVictory:
              responseOptions = new ChatMessage[2] { ChatMessage.WellPlayed, ChatMessage.GoodGame };
              break;
            case ChatContext.LastRoundDefeat:
              responseOptions = new ChatMessage[3] { ChatMessage.WellPlayed, ChatMessage.GoodGame, ChatMessage.Wow };
              break;
          }
          break;
        case ChatPersona_B.Neutral:
          switch(context)
          {
            case ChatContext.GameStart:
              responseOptions = new ChatMessage[3] { ChatMessage.Hello, ChatMessage.GoodLuck, ChatMessage.GoodGame };
              break;
            case ChatContext.ComputerRoundStart:
              responseOptions = new ChatMessage[2] { ChatMessage.MyTurn, ChatMessage.WatchThis };
              break;
            case ChatContext.OpponentRoundStart:
              responseOptions = new ChatMessage[2] { ChatMessage.Hello, ChatMessage.GoodLuck };
              break;
            case ChatContext.OpponentAim:
              responseOptions = new ChatMessage[0] { };
              break;
            case ChatContext.ComputerAfterMoveMiss:
              responseOptions = new ChatMessage[1] { ChatMessage.Oops };
              break;
            case ChatContext.ComputerAfterMoveBad:
              responseOptions = new ChatMessage[1] { ChatMessage.Oops };
              break;
            case ChatContext.ComputerAfterMoveOk:
              responseOptions = new ChatMessage[0] { };
              break;
            case ChatContext.ComputerAfterMoveGood:
              responseOptions = new ChatMessage[3] { ChatMessage.WatchThis, ChatMessage.Wow, ChatMessage.GoodLuck };
              break;
            case ChatContext.OpponentAfterMoveBad:
              responseOptions = new ChatMessage[3] { ChatMessage.Oops, ChatMessage.Wow, ChatMessage.Sorry };
              break;
            case ChatContext.OpponentAfterMoveOk:
              responseOptions = new ChatMessage[1] { ChatMessage.GoodGame };
              break;
            case ChatContext.OpponentAfterMoveGood:
              responseOptions = new ChatMessage[3] { ChatMessage.WellPlayed, ChatMessage.GoodGame, ChatMessage.Wow };
              break;
            case ChatContext.LastRoundVictory:
              responseOptions = new ChatMessage[3] { ChatMessage.GoodGame, ChatMessage.WellPlayed, ChatMessage.Hello };
              break;
            case ChatContext.LastRoundDefeat:
              responseOptions = new ChatMessage[3] { ChatMessage.WellPlayed, ChatMessage.GoodGame, ChatMessage.Thanks };
              break;
          }
          break;
      }

      if(responseOptions != null && responseOptions.Length > 0)
      {
        //Find the index based on chaos factor and some randomness
        int selectIndex = SelectMessageIndex(responseOptions); 
        chatMessage = responseOptions[selectIndex];

        // Compose time is 2.5 to 4 seconds. Outside GameStart, the remaining balloon time of the
        // last sent message is added, pushing the send past the end of that balloon.
        float elapsedChatBalloonTime = Mathf.Abs(m_lastChatMessageTime - m_chatMessageTimer);
        float totalChatBalloonTime = Mathf.Max(BalloonInGameChat.GetChatBalloonDuration() - elapsedChatBalloonTime, 0.0f);
        messageTime = (context == ChatContext.GameStart) ? Random.Range(m_minComposeMessageTime, m_maxComposeMessageTime) : Random.Range(m_minComposeMessageTime, m_maxComposeMessageTime) + totalChatBalloonTime;
      }
    }

    return chatMessage;
  }
  //-------------------------
  //=========================
}

/// <summary>
/// Moment of the match the computer's chat reacts to.
/// </summary>
public enum ChatContext
{
    /// <summary>
    /// No reaction: GetResponseMessage returns Null for it and GetActiveMessage has no list for it.
    /// </summary>
    Null,
    GameStart,
    ComputerRoundStart,
    OpponentRoundStart,
    OpponentAim,
    /// <summary>
    /// The after-move contexts come from the score-quality thresholds in UpdateChatAI once a move
    /// has finished; the Miss case exists only for the computer.
    /// </summary>
    ComputerAfterMoveGood,
    ComputerAfterMoveOk,
    ComputerAfterMoveBad,
    ComputerAfterMoveMiss,
    OpponentAfterMoveGood,
    OpponentAfterMoveOk,
    OpponentAfterMoveBad,
    /// <summary>
    /// Chosen when a round is announced, from dead colours, and overrides GameStart.
    /// </summary>
    LastRoundVictory,
    LastRoundDefeat,
}

/// <summary>
/// How much the computer chats; drawn at random over 0 to Length - 1, so the values are contiguous
/// from 0.
/// </summary>
public enum ChatPersona_A
{
    /// <summary>
    /// Waits 2.5 to 12 seconds and redraws its speaking chance between 0.1 and 0.6 on every roll.
    /// </summary>
    Random,
    /// <summary>
    /// Waits 6 to 12 seconds; it speaks unprompted 5% of the time and replies 10% of the time.
    /// </summary>
    Quiet,
    /// <summary>
    /// Waits 4 to 6 seconds; it rarely starts a message (10%) but replies 60% of the time.
    /// </summary>
    Responsive,
    /// <summary>
    /// Waits 4 to 6 seconds, with a 40% chance both unprompted and for replies.
    /// </summary>
    Active,
    /// <summary>
    /// Waits 2.5 to 5 seconds; it speaks unprompted 60% of the time and replies 70% of the time.
    /// </summary>
    Chatter,
}

/// <summary>
/// The tone of the computer's chat; drawn like ChatPersona_A.
/// </summary>
public enum ChatPersona_B
{
    /// <summary>
    /// The tone only selects which lists the two pickers draw from; it has no effect on timing or
    /// on how often the computer speaks.
    /// </summary>
    Good,
    Neutral,
    Evil,
}
