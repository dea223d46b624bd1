using UnityEngine;
using System.Collections.Generic;

public class ControlPlayerComputer : ControlPlayerNetwork
{
    #region Enums

    /// <summary>
    /// Steps of the scripted aiming animation. Each step is timed by m_aimLerpAmount against
    /// m_aimPhaseTime.
    /// </summary>
    private enum AimPhase
    {
        Null,
        BeginAim,
        Moving,
        Wait,
        Shoot
    }

    #endregion Enums

    #region Variables

    [HideInInspector]
    public string m_serverToken = string.Empty;

    /// <summary>
    /// Current aiming step. EnterAimPhase resets m_aimLerpAmount to 0 on every change, so each step
    /// starts its own clock.
    /// </summary>
    private    AimPhase           m_currAimPhase;
    private    BoardPossibility   m_bestTable;
    [HideInInspector]
    public     ComputerAI         m_ai;
    private    ChatAI             m_chatAI;
    public     ComputerAI[]       m_aiCollection;
    private    float              m_aimingAngleVisual;
    private    float              m_aimLerpAmount;
    /// <summary>
    /// Angles the aim passes through, filled by the AI callback. Moving sweeps from entry
    /// m_aimAngleIndex-1 to entry m_aimAngleIndex.
    /// </summary>
    private    float[]            m_aimingAngles;
    private    int                m_aimAngleIndex;
    private    float              m_aimPhaseTime;
    public     TargetPlaceAIChain m_targetsAcquiredLastTurn;
    private    AnimationCurve     m_aimCurve;
    public     AnimationCurve     m_bossAimCurve;
    public     AnimationCurve[]   m_fastAimCurves;
    public     AnimationCurve[]   m_slowAimCurves;
    private    float              m_localAimingAngle = 90.01f;
    private const float           m_minTimeBetweenAims = 0.1f;
    private const float           m_maxTimeBetweenAims = 0.5f;
    private const float           m_minAimTime = 0.75f;
    private const float           m_maxAimTime = 2.75f;
    [HideInInspector]
    public bool                   m_processComplete;
    private bool                  m_processStarted; // Once set to true, only when m_processComplete becomes true that this should become false.
    private bool                  m_doProcess;      // After set to true, process results to get new m_processComplete result.

    /// <summary>
    /// True when this object's own aiming drives the angle. When false, the angle comes in through
    /// SetRemoteArrowAimDir instead.
    /// </summary>
    private bool                  m_isLocal;
    #endregion Variables

    #region Unity Function

    /// <summary>
    /// Delay between entering UsePower and calling PerformAction. It is set in Update, and
    /// m_usePowerTimer counts up toward it.
    /// </summary>
    private float m_usePowerTime;
    private float m_usePowerTimer;

    /// <summary>
    /// Set by DoPlayerAction so PerformAction can't send or play the same turn's action twice.
    /// </summary>
    private bool m_didAction;

    #endregion Unity Function

    #region AI Results

    private float                 m_roundTimer;
    private string                m_powerCode;
    private string                m_actionParams;
    private GameColor             m_desiredCycleColor;
    public  bool                  m_missedAiming;

    #endregion AI Results

    #region Cycle Colors
    /// <summary>
    /// Cycle colour seen when the Wait step began. Shoot sets it back to Null once the colour
    /// changes, so a shot can't land in the same colour slot it waited in.
    /// </summary>
    private GameColor m_prevCycleColor;
    #endregion Cycle Colors

    #region Core Functions

    public override float GetAimingAngle()
    {
        return m_localAimingAngle;
    }

    protected override bool AllowAiming()
    {
        return true;
    }

    /// <summary>
    /// Only an online Player-type opponent reports its own done flag. Every other setup answers
    /// false.
    /// </summary>
    public override bool DonePlayerAction()
    {
        if (m_ai != null && m_ai.m_enemyType == ComputerEnemyType.Player && ManagerGame.instance.m_gameMode == GameMode.OnlineMultiplayer)
        {
            return m_donePlayerAction;
        }
        else
        {
            return false;
        }
    }

    protected override void Start()
    {
        base.Start();
        // The computer gets a fresh deck with every fire, ice and magic slot set to 10.
        m_deck = new Deck();

        for (int i = 0; i < m_deck.fire.Length; ++i)
        {
            m_deck.fire[i] = 10;
        }
        for (int i = 0; i < m_deck.ice.Length; ++i)
        {
            m_deck.ice[i] = 10;
        }
        for (int i = 0; i < m_deck.magic.Length; ++i)
        {
            m_deck.magic[i] = 10;
        }
    }

    /// <summary>
    /// Chooses the AI and archer model. Muu uses the second AI in the collection and every other
    /// listed type uses the first, so m_aiCollection needs at least two entries.
    /// </summary>
    public void SetEnemyType(ComputerEnemyType enemyType)
    {
        switch (enemyType)
        {
            case ComputerEnemyType.Player:
                m_ai = m_aiCollection[0];
                m_archerModel = ArcherModel.BoAndKikki;
                break;
            case ComputerEnemyType.Paws:
                m_ai = m_aiCollection[0];
                m_archerModel = ArcherModel.Enemy01_Paws;
                break;
            case ComputerEnemyType.Mango:
                m_ai = m_aiCollection[0];
                m_archerModel = ArcherModel.Enemy02_Mango;
                break;
            case ComputerEnemyType.FireMango:
                m_ai = m_aiCollection[0];
                m_archerModel = ArcherModel.Enemy03_FireMango;
                break;
            case ComputerEnemyType.SnowMango:
                m_ai = m_aiCollection[0];
                m_archerModel = ArcherModel.Enemy04_SnowMango;
                break;
            case ComputerEnemyType.GhostMango:
                m_ai = m_aiCollection[0];
                m_archerModel = ArcherModel.Enemy05_GhostMango;
                break;
            case ComputerEnemyType.Paco:
                m_ai = m_aiCollection[0];
                m_archerModel = ArcherModel.Boss01_Paco;
                break;
            case ComputerEnemyType.Muu:
                m_ai = m_aiCollection[1];
                m_archerModel = ArcherModel.Boss02_Muu;
                break;
        }
        m_ai.enabled = true;
        m_ai.m_enemyType = enemyType;
        m_ai.Init();
        
        // Local multiplayer, a tutorial match or any non-Player enemy type makes this opponent
        // local. Only an online Player-type opponent stays remote-fed.
        m_isLocal = ManagerGame.instance.m_gameMode == GameMode.Multiplayer ||
                    ManagerTutorial.instance.IsInTutorialMatch() ||
                    m_ai.m_enemyType != ComputerEnemyType.Player;
    }

    public override void SetRemoteArrowAimDir(float arrowAngle)
    {
        // Local opponents set their own angle in Update, so incoming network angles are dropped.
        if (m_isLocal)
            return;

        // A remote angle puts the archer into Aiming unless it is already aiming or shooting.
        if ((m_arrowStatus != ArrowStatus.Aiming) && (m_arrowStatus != ArrowStatus.Shooting))
        {
            this.EnterArrowStatus(ArrowStatus.Aiming);
        }
        m_networkAimingAngle = arrowAngle;
    }
    
    public void SetDifficultyLevel(float difficulty) {
        m_ai.SetDifficultyLevel(difficulty);
        if (m_ai.m_enemyType == ComputerEnemyType.Player) {
            // Chat behaviour exists only for the Player type. Other types clear it so Update and
            // ReceiveChatMessage skip it.
            m_chatAI = new ChatAI(this, difficulty);
        }
        else {
            m_chatAI = null;
        }
    }

    public void SetPowersAvailable(string[] selectedCards)
    {
        List<PowerType> availablePowers = new List<PowerType>();
        foreach (string s in selectedCards)
        {
            // Entries equal to "0" are skipped, so only real card codes become available powers.
            if (s != "0")
            {
                PowerType type = ManagerGame.instance.GetPower(s).GetPowerType();
                Debug.Log("Computer Power: " + type);
                availablePowers.Add(type);
            }
        }
        m_ai.m_availablePowers = availablePowers.ToArray();
    }

    public void ProcessAI()
    {
        // The opponent is the next player in turn order. For example, with two players and current
        // index 1, (1+1)%2 gives 0.
        ControlPlayer opponent = ManagerGame.instance.m_players[(ManagerGame.instance.m_currPlayerIndex + 1) % ManagerGame.instance.m_players.Length];

        if (m_ai.m_enemyType != ComputerEnemyType.Player)
        {
            m_aimingAngle = m_ai.GetRestingAimAngle();
        }

        // The results are cleared before asking the AI, so Update sees m_processComplete false
        // until the callback has run.
        m_powerCode = string.Empty;
        m_actionParams = string.Empty;
        m_desiredCycleColor = GameColor.Null;
        m_processComplete = false;
        // The callback stores the decision, sets the aim index to 1 so the first sweep goes from
        // angle 0 to angle 1, and clears m_doProcess so no second request is made.
        m_ai.GetBestAction(this, opponent, delegate (float[] aimingAngles, string powerCode, string actionParams, GameColor desiredCycleColor, TargetPlaceAIChain tgtsAquired, bool missedAiming)
        {
            m_aimingAngles = aimingAngles;
            m_powerCode = powerCode;
            m_actionParams = actionParams;
            m_desiredCycleColor = desiredCycleColor;
            m_targetsAcquiredLastTurn = tgtsAquired;
            m_processComplete = true;
            m_aimAngleIndex = 1;
            m_missedAiming = missedAiming;
            m_doProcess = false;
        });

        // Notify the tutorial of the decision
        if (ManagerTutorial.instance.IsInTutorialMatch())
            ManagerTutorial.instance.ComputerDecision(m_powerCode);
    }

    public override void StartTurn()
    {
        // These flags make the next Update start one new decision. Clearing m_didAction allows
        // PerformAction again this turn.
        m_doProcess = true;
        m_processStarted = false;
        m_donePlayerAction = false;
        m_didAction = false;

        if (m_ai.m_enemyType != ComputerEnemyType.Player)
        {
            m_localAimingAngle = m_ai.GetRestingAimAngle();
        }

        this.EnterArrowStatus(ArrowStatus.Aiming);
    }

    public override void EnterArrowStatus(ArrowStatus newStatus)
    {
        base.EnterArrowStatus(newStatus);

        switch (m_arrowStatus)
        {
            case ArrowStatus.UsePower:
                {
                    EnterAimPhase(AimPhase.Null);
                    // The power action is looked up from the code the AI chose, so ProcessAI's
                    // results must be in place before this status is entered.
                    m_currPowerAction = ManagerGame.instance.GetPower(m_powerCode);
                }
                break;
            case ArrowStatus.Resting:
                break;
            case ArrowStatus.Aiming:
                {
                    EnterAimPhase(AimPhase.Null);
                    // A Null colour here lets a Shoot that has no earlier Wait accept the desired
                    // colour as soon as it appears.
                    m_prevCycleColor = GameColor.Null;
                }
                break;
            case ArrowStatus.Shooting:
                break;
            case ArrowStatus.Cancelled:
                break;
            case ArrowStatus.Blocked:
                break;
        }
    }

    protected override void LeaveArrowStatus(ArrowStatus nextStatus)
    {
        base.LeaveArrowStatus(m_arrowStatus);
        switch (m_arrowStatus)
        {
            case ArrowStatus.Shooting:
                // When the archer leaves Shooting during the tutorial, the tutorial moves from
                // Turns to Stars, or from PointsEstimate to Combo.
                if (ManagerTutorial.instance.IsTutorialOn()) {
                    if (ManagerTutorial.instance.GetCurInGameStep() == TutorialInGameStep.Turns) {
                        ManagerTutorial.instance.SetTutorialInGameStep(TutorialInGameStep.Stars);
                    }
                    else if (ManagerTutorial.instance.GetCurInGameStep() == TutorialInGameStep.PointsEstimate) {
                        ManagerTutorial.instance.SetTutorialInGameStep(TutorialInGameStep.Combo);
                    }
                }
                break;
            case ArrowStatus.Blocked:
                break;
        }
    }

    #endregion Core Functions

    #region Computer Functions

    public override void InitPlayer(int playerIndex, ControlPlayer opponent)
    {
        base.InitPlayer(playerIndex, opponent);

        // An online Player-type opponent uses the card ids reported for it. Local multiplayer
        // outside the tutorial draws one random card of each kind.
        if (ManagerGame.instance.m_gameMode == GameMode.OnlineMultiplayer && m_ai.m_enemyType == ComputerEnemyType.Player)
        {
            this.SetPowersAvailable(opponent.m_playerNetworkStatus.m_opponentSelCardIds);
        }
        else if (ManagerGame.instance.m_gameMode == GameMode.Multiplayer && !ManagerTutorial.instance.IsInTutorialMatch())
        {
            // Random.Range with ints excludes the upper bound, so each code is the letter plus 0
            // to 4, for example "F3".
            string fire = "F" + Random.Range(0, 5);
            string ice = "I" + Random.Range(0, 5);
            string magic = "M" + Random.Range(0, 5);
            this.SetPowersAvailable(new string[] { fire, ice, magic });
        }

        // Energy limits come from the AI only when it defines any.
        if (m_ai.m_maxEnergy.Length > 0) {
            m_score.SetMaxEnergy(m_ai.m_maxEnergy);
        }
    }

    public override Deck GetPlayerDeck()
    {
        return m_deck;
    }

    private void PerformAction()
    {
        // The guard skips inactive objects and turns whose action has already gone through
        // DoPlayerAction.
        if (gameObject.activeSelf && !m_didAction)
        {
            if (ManagerGame.instance.m_gameMode == GameMode.OnlineMultiplayer)
            {
                // Online, the action goes to the network and the power action is cleared here. The
                // archer is blocked if a power was used or this opponent is local.
                ManagerNetwork.instance.SendPlayerAction(m_powerCode, m_actionParams, true);
                m_currPowerAction = null;
                if (m_powerCode != "0" || m_isLocal)
                {
                    EnterArrowStatus(ArrowStatus.Blocked);
                }
            }
            else
            {
                // Offline, the action is applied directly. DoPlayerAction also sets m_didAction.
                DoPlayerAction(m_powerCode, m_actionParams);
            }
        }
    }

    #endregion Computer Functions

    #region Update Tick

    protected override void Update()
    {
        float dt = Time.deltaTime;

        if (m_chatAI != null && m_ai.m_enemyType == ComputerEnemyType.Player) {
            m_chatAI.UpdateChatAI(dt);
        }

        if (m_isLocal)
        {
            // A local opponent copies its scripted angle into both the shown and the network angle
            // each frame.
            m_aimingAngle = m_localAimingAngle;
            m_networkAimingAngle = m_aimingAngle;
        }

        switch (m_arrowStatus)
        {
            case ArrowStatus.Resting:
            case ArrowStatus.Aiming:
                {
                    // m_processStarted stops ProcessAI from running again in later frames before
                    // the callback arrives. The decision also waits for the board to resolve.
                    if (m_doProcess && !m_processStarted)
                    {
                        if (ControlBoard.IsBoardResolved(true))
                        {
                            ProcessAI();
                            m_processStarted = true;
                        }
                    }
                    else
                    {
                        // When the chat AI is waiting for a message and the turn timeout is under
                        // 18, the power route is held back and aiming continues.
                        bool waitingForChatAIMessage = m_chatAI != null && m_chatAI.WaitForMessage() && ManagerGame.instance.m_turnTimeout < 18f;

                        // With an archer present, nothing happens until its enter-screen and
                        // resting animations have had their time.
                        if (!m_archer || (m_enterScreenTimer >= m_archer.GetEnterScreenTime() &&
                                          m_restingTimer >= m_archer.GetRestingAnimTime()))
                        {
                            // The power route is taken when a decision exists and its power code
                            // isn't "0". Otherwise the aiming machine runs.
                            if (m_processComplete && m_powerCode != "0" && !waitingForChatAIMessage)
                            {
                                // Player type waits a random 0.75 to 2 seconds and other types
                                // wait 2 seconds. Example: timeout 3.5 and a draw of 1.6 gives
                                // 3.5-1.6=1.9, which is at most 2, so the delay drops to 0.
                                m_usePowerTime = m_ai.m_enemyType == ComputerEnemyType.Player ? Random.Range(m_minAimTime, 2f) : 2f;
                                // Remove Time for using power if we detect turn timer will exceed two seconds of that power usage time
                                if (ManagerGame.instance.m_turnTimeout - m_usePowerTime <= 2f)
                                {
                                    m_usePowerTime = 0;
                                }
                                m_usePowerTimer = 0f;

                                ManagerGame.instance.m_managerHUD.SetPowerLabel(this, ManagerGame.instance.GetPower(m_powerCode), true);

                                if (m_archerModel == ArcherModel.BoAndKikki && m_archer != null)
                                {
                                    (m_archer as ControlArcherBoAndKikki).UsePowerCPU();
                                }
                                else if (m_archer != null)
                                {
                                    m_archer.UsePower();
                                }

                                this.ClearShootTrail();
                                this.EnterArrowStatus(ArrowStatus.UsePower);
                            }
                            else
                            {
                                UpdateAimPhase();
                            }
                        }
                    }
                }
                break;
            case ArrowStatus.UsePower:
                {
                    m_usePowerTimer += dt;
                    // The action fires on the first frame after the timer passes the delay. With a
                    // delay of 0, that is the first UsePower frame.
                    if (m_usePowerTimer > m_usePowerTime)
                    {
                        PerformAction();
                    }
                }
                break;
        }

        // An archer that waits for processing holds back the base update until the decision is
        // complete.
        if (!m_archer || !m_archer.WaitProcessToAim() || m_processComplete)
        {
            base.Update();
        }
    }

    #endregion Update Tick

    #region Aim Phase

    private void EnterAimPhase(AimPhase aimPhase)
    {
        m_currAimPhase = aimPhase;
        m_aimLerpAmount = 0f;

        switch (m_currAimPhase)
        {
            case AimPhase.BeginAim:
                {
                    // The sweep restarts between the first two angles.
                    m_aimAngleIndex = 1;
                }
                break;
            case AimPhase.Moving:
                if (m_ai.m_enemyType == ComputerEnemyType.Player)
                {
                    // On a missed shot, the last sweep (to the final angle) is a quick 0.15 to
                    // 0.35 seconds. Other sweeps take 0.75 to 2.75 seconds.
                    if (m_missedAiming && m_aimAngleIndex == m_aimingAngles.Length - 1)
                    {
                        m_aimPhaseTime = Random.Range(0.15f, 0.35f);
                    }
                    else
                    {
                        m_aimPhaseTime = Random.Range(m_minAimTime, m_maxAimTime);
                    }

                    // Sweeps of 1.75 seconds or less use a fast curve, and longer ones use a slow
                    // curve.
                    if (m_aimPhaseTime <= 1.75f)
                    {
                        m_aimCurve = m_fastAimCurves[Random.Range(0, m_fastAimCurves.Length - 1)];
                    }
                    else
                    {
                        m_aimCurve = m_slowAimCurves[Random.Range(0, m_slowAimCurves.Length - 1)];
                    }
                }
                else
                {
                    // Enemy types other than Player sweep quickly, in 0.25 to 0.5 seconds, on the
                    // boss curve.
                    m_aimPhaseTime = Random.Range(0.25f, 0.5f);
                    m_aimCurve = m_bossAimCurve;
                }
                break;
            case AimPhase.Wait:
                // The cycle colour changes every whole second of global time. Example: time 7.4
                // with three colours gives index 7%3=1.
                m_prevCycleColor = GameColors.m_cycleColors[(int)Mathf.Floor(TimeBasedBase.m_timeGlobal) % GameColors.m_cycleColors.Length];

                if (m_ai.m_enemyType == ComputerEnemyType.Player)
                {
                    // The pause before the final angle of a missed shot is 0. Other Player-type
                    // pauses are 0.1 to 0.5 seconds, and other types always pause 0.1.
                    m_aimPhaseTime = (m_missedAiming && m_aimAngleIndex == m_aimingAngles.Length - 1) ? 0f : Random.Range(m_minTimeBetweenAims, m_maxTimeBetweenAims);
                }
                else
                {
                    m_aimPhaseTime = m_minTimeBetweenAims;
                }
                break;
        }
    }

    private void LeaveAimPhase(AimPhase aimPhase)
    {

    }

    private void UpdateAimPhase()
    {
        float dt = Time.deltaTime;

        switch (m_currAimPhase)
        {
            case AimPhase.Null:
                {
                    // Aiming starts only once the AI callback has delivered its angles.
                    if (m_processComplete)
                    {
                        EnterAimPhase(AimPhase.BeginAim);
                    }
                }
                break;
            case AimPhase.BeginAim:
                {
                    // The sweep begins only for a plain shot, meaning power code "0" with
                    // non-empty parameters.
                    if (m_actionParams != string.Empty && m_powerCode == "0")
                    {
                        EnterAimPhase(AimPhase.Moving);
                    }
                }
                break;
            case AimPhase.Moving:
                if (m_aimAngleIndex > 0 && m_aimingAngles.Length > 1)
                {
                    // The sweep runs only with an index above 0 and at least two angles.
                    m_aimLerpAmount += dt;

                    float fromAngle = m_aimingAngles[m_aimAngleIndex - 0];
                    float toAngle = m_aimingAngles[m_aimAngleIndex - 1];

                    // Progress is elapsed time over the sweep time, with a floor of 0.1 so a zero
                    // time can't divide by zero. Example: 0.5 elapsed of 2.0 gives t=0.25.
                    float t = m_aimLerpAmount / Mathf.Max(m_minTimeBetweenAims, m_aimPhaseTime);

                    // At curve value 0 this gives the earlier angle, and at 1 the target angle.
                    // The unclamped lerp lets a curve overshoot either end.
                    m_aimingAngleVisual = Mathf.LerpUnclamped(toAngle, fromAngle, m_aimCurve.Evaluate(t));

                    m_localAimingAngle = m_aimingAngleVisual;

                    if (m_aimLerpAmount >= m_aimPhaseTime)
                    {
                        EnterAimPhase(AimPhase.Wait);
                    }
                }
                break;
            case AimPhase.Wait:
                {
                    m_aimLerpAmount += dt;
                    if (m_aimLerpAmount >= m_aimPhaseTime)
                    {
                        // On a missed shot, Shoot comes one angle early, at length-2. Example:
                        // four angles shoot at index 2 and then jump to angle 3.
                        if (m_missedAiming && m_aimAngleIndex == m_aimingAngles.Length - 2)
                        {
                            EnterAimPhase(AimPhase.Shoot);
                        }
                        else if (m_aimAngleIndex >= (m_aimingAngles.Length - 1))
                        {
                            EnterAimPhase(AimPhase.Shoot);
                        }
                        else
                        {
                            ++m_aimAngleIndex;
                            EnterAimPhase(AimPhase.Moving);
                        }
                    }
                }
                break;
            case AimPhase.Shoot:
                {
                    // Same one-second colour cycle as in Wait. A change since Wait began sets
                    // m_prevCycleColor to Null, and it stays Null because Null never equals a real
                    // colour.
                    GameColor cycleColor = GameColors.m_cycleColors[(int)Mathf.Floor(TimeBasedBase.m_timeGlobal) % GameColors.m_cycleColors.Length];

                    if (m_prevCycleColor != cycleColor)
                    {
                        m_prevCycleColor = GameColor.Null;
                    }

                    // The shot fires when no colour is wanted, or after at least one colour change
                    // once the desired colour comes up.
                    if (m_desiredCycleColor == GameColor.Null || (m_prevCycleColor == GameColor.Null && cycleColor == m_desiredCycleColor))
                    {   
                        // On a missed shot, the first Shoot only waits for the colour. It then
                        // clears the colour and makes a quick sweep to the final angle, and the
                        // next Shoot fires at once.
                        if (m_missedAiming && m_aimAngleIndex == m_aimingAngles.Length - 2)
                        {
                            m_desiredCycleColor = GameColor.Null;

                            ++m_aimAngleIndex;
                            EnterAimPhase(AimPhase.Moving);
                        }
                        else
                        {
                            if (ManagerGame.instance.m_gameMode == GameMode.OnlineMultiplayer)
                            {
                                PerformAction();
                            }
                            else
                            {
                                // Targets are refreshed before the local action is applied.
                                ControlTarget.ForceUpdateAll();
                                DoPlayerAction(m_powerCode, m_actionParams);
                            }
                            // Returning to Null ends the scripted aim for this decision.
                            EnterAimPhase(AimPhase.Null);
                        }
                    }
                }
                break;
        }
    }

    #endregion Aim Phase

    public override void UseCardAnimation()
    {
        if (m_archer != null)
        {
            // Only the Bo and Kikki archer plays a card animation here.
            if (m_archer is ControlArcherBoAndKikki)
            {
                m_archer.UsePower();
            }
        }
    }

    public override bool DoPlayerAction(string powerCode, string actionParam)
    {
        m_didAction = true;
        return base.DoPlayerAction(powerCode, actionParam);
    }

    public override void ResetMove()
    {
        // Non-Player enemy types track their moves in the AI, and the Player type uses the base
        // logic. IsMoveDone splits the same way.
        if (m_ai.m_enemyType != ComputerEnemyType.Player)
        {
            m_ai.ResetMove();
        }
        else
        {
            base.ResetMove();
        }
    }

    protected override bool IsMoveDone(string powerCode)
    {
        if (m_ai.m_enemyType != ComputerEnemyType.Player)
        {
            return m_ai.IsMoveDone(powerCode);
        }
        else
        {
            return base.IsMoveDone(powerCode);
        }
    }

    public override void AddArrow()
    {
        // The AI's powers are blocked before the arrow is added.
        m_ai.BlockPowers();
        base.AddArrow();
    }

    public void ReceiveChatMessage(int message) {
        if (m_chatAI != null && m_ai.m_enemyType == ComputerEnemyType.Player) {
            // The chat AI receives the integer cast to a ChatMessage value. Only the Player type
            // with chat behaviour reacts.
            m_chatAI.ReceiveOpponentMessage((ChatMessage) message);
        }
    }

    public string GetChatAIType() {
        if (m_chatAI != null) {
            return m_chatAI.GetName();
        }
        // An empty string means this opponent has no chat AI.
        return string.Empty;
    }
}
