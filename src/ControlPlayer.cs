/*
 * Runs one player's side of a turn-based arrow shooting board game: aiming, tracing the shot path,
 * flying the arrow, scoring what it hits, and playing power cards. The arrow is driven by an
 * ArrowStatus state machine. EnterArrowStatus first runs LeaveArrowStatus cleanup for the current
 * status, then the setup for the new one. Aim traces a path of paired segment points with 2D
 * raycasts, handling bounces, warps and piercing. Update runs Aim every frame to preview the path.
 * When a shot starts, Aim fills the shoot lists; FixedUpdate then walks the arrow along them and
 * fires each entity's hit callbacks. Scoring is committed when the shot starts, so the arrow's
 * flight only plays out a result already counted. InitPlayer must run before StartTurn, and Start
 * builds the Vectrosity lines that DrawArrowLine and ClearShootTrail draw.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Vectrosity;

public class ControlPlayer : ControlEntity
{
	/// <summary>
	/// Aim also uses this as the limit on opposite-wall warp crossings, as long as the arrow is not
	/// in ghost mode.
	/// </summary>
	public const int m_maxMoves = 10;			// Max amount of moves per turn
    public const float m_minAngleDegrees = 20.0f;
    /// <summary>
    /// Static, so every player shares it; GetAimOrigin returns it unless a pivot warp overrides the
    /// origin.
    /// </summary>
    public static Vector3 m_arrowOrigin = new Vector3(0.0f, -20.0f, 0.0f);
    [HideInInspector]
	public ControlPlayer m_opponentPlayer;
	[HideInInspector]
    public float m_aimingAngle = 90.1f;					// Aming angle in degrees
	Transform m_arrowVisual;
    [HideInInspector]
    public ArrowStatus m_arrowStatus;
	[HideInInspector]
	public ActionPower m_currPowerAction;
    [HideInInspector]
    public GameColor m_previewColor = GameColor.Null; // Which color should the preview be showing at any given time
    /// <summary>
    /// Update compares this against the current cycle color, so the preview is recomputed at least
    /// once per whole second of global time, even if the aim does not move.
    /// </summary>
    GameColor m_previewCycleColor = GameColor.Null; // Stores the cycleColor that has been used to fill the m_previewPoints

    // History/Stats
    [HideInInspector]
    public PlayerScore m_score;
	[HideInInspector]
	public string m_name;
	[HideInInspector]
	public int m_index;

	// Arrow line trail
	protected float m_arrowWidth = 16.0f;
	protected float m_arrowLineSpeed = 4.0f;
	/// <summary>
	/// Filled by Aim on every aiming frame, in parallel with the normals and entities below. Both
	/// VectorLines are built on this same list, so clearing or refilling it changes what they draw.
	/// </summary>
	protected List<Vector3> m_arrowLinePoints = new List<Vector3>();
	protected List<Vector3> m_arrowLineNormals = new List<Vector3>();
    protected List<ControlEntity> m_arrowLineControl = new List<ControlEntity>();
    /// <summary>
    /// Cache for UpdatePreviewPoints. A m_previewPointsSum of -1 means the preview is hidden, and
    /// the HUD is sent -1 entries.
    /// </summary>
    float m_lastPreviewAngle;
    int[] m_previewPoints;
    int m_previewPointsSum;
    [SerializeField] public Texture2D m_arrowTexBackground;
	[SerializeField] public Texture2D m_arrowTexForeground;
    [SerializeField] public Transform m_arrowIndicator;
	[SerializeField] public Transform m_touchOriginIndicator;
	protected float m_arrowTime;
	protected VectorLine m_arrowLineBackground;
	protected VectorLine m_arrowLineForeground;
	/// <summary>
	/// In units per second, applied in FixedUpdate; at a fixed step of 0.02 s the arrow moves 1.8
	/// units per step.
	/// </summary>
	protected float m_shootSpeed = 90.0f;		// Arrow speed
	protected Vector3 m_shootPos = Vector3.zero;
	public Vector3 m_shootDir = Vector3.one;
	/// <summary>
	/// Distance flown so far along m_shootPathPoints; FixedUpdate clamps it to the total path
	/// length.
	/// </summary>
	protected float m_shootDist;
	protected List<Vector3> m_shootPathPoints = new List<Vector3>();
	protected List<Vector3> m_shootPathNormals = new List<Vector3>();
	protected List<ControlEntity> m_shootPathControl = new List<ControlEntity>();
	/// <summary>
	/// Even index of the last path point whose entity callbacks have already fired, so each hit is
	/// triggered once.
	/// </summary>
	protected int m_shootPathIndex;

	// Arrow properties
	public const int m_arrowLayers = 70886144;
	public const int m_enemiesLayers = 41984;
	public const float m_arrowMaxDist = 999.0f;
	/// <summary>
	/// Bounce budget for Aim; the trace stops once it has been used up.
	/// </summary>
	public const int m_arrowMaxBounce = 4;
	[HideInInspector]
	public ArrowType m_arrowType;
	[HideInInspector]
	public int m_numMoves;
	[HideInInspector]
	public int m_arrowHitPoints = 1;
	[NonSerialized]
	public int[] m_powersUsesAvailable = new int[Enum.GetNames(typeof(Elemental)).Length];
    [HideInInspector]
    public string m_currActionCode = String.Empty;

    // Character
    protected ControlArcher m_archer;
    public ArcherModel m_archerModel;
    int m_archerColor;
    [HideInInspector]
	public ControlWarp m_playerWarp;
	[HideInInspector]
	public ControlTargetBlock m_playerBlock;
	[HideInInspector]
	public int m_currTurnCounter;

    // Networking
    [HideInInspector]
    public ManagerNetwork.PlayerNetworkStatus m_playerNetworkStatus;

    // Private controls
    bool m_isArrowInvincible;				// Will my next shot be invincible?
    bool m_isArrowMovementDone = true;
    ParticleSystem m_arrowTrailParticles;
	protected bool m_donePlayerAction;
    /// <summary>
    /// Extra shots left this turn; AddArrow and DiscountArrow keep it within 0..1.
    /// </summary>
    int m_extraArrows;
    public ControlPlayer()
    {

    }

    // Public controls
    public bool IsArrowInvencible()
    {
        return m_isArrowInvincible;
    }

    public virtual bool DonePlayerAction()
    {
        return m_donePlayerAction;
    }

    /// <summary>
    /// Rounds to the nearest half degree, e.g. 37.3 → 74.6 → 75 → 37.5. Mathf.RoundToInt rounds .5
    /// to the even integer, so 37.25 gives 37. A result of exactly 90 is pushed to 89.99, so a
    /// snapped angle is never exactly vertical.
    /// </summary>
    public static float SnapPlayerAngle(float angle)
    {
        angle *= 2;
        int turns = Mathf.RoundToInt(angle);
        angle = (turns / 2f);
        if (angle > 89.99f && angle <= 90)
        {
            angle = 89.99f;
        }
        else if (angle < 90.01f && angle >= 90)
        {
            angle = 90.01f;
        }
        return angle;
    }

	public void SetArrowInvincible()
	{
		m_isArrowInvincible = true;
	}

	public bool IsArrowMovementDone()
	{
		return m_isArrowMovementDone;
	}

    public bool CheckPowerLock(Elemental powerElement)
    {
        // Returns true when no uses are left; the enum value is used directly as the array index.
        return m_powersUsesAvailable[(int)powerElement] <= 0;
    }

    /// <summary>
    /// Slots past index 2 keep their current values.
    /// </summary>
    public void ResetPowerLocks()
    {
        m_powersUsesAvailable[0] = 1;
        m_powersUsesAvailable[1] = 1;
        m_powersUsesAvailable[2] = 1;
    }

    /// <summary>
    /// Atan2 returns a value in -π..π, and negatives are shifted up by 2π, so the result is in [0,
    /// 360). For example, (0,-1) gives -π/2, then 3π/2, then 270.
    /// </summary>
    public virtual float GetArrowAngleDeg(Vector2 dir)
	{
		float angle = Mathf.Atan2(dir.y, dir.x);
		if (angle < 0.0f)
		{
			angle += Mathf.PI * 2.0f;
		}
        return angle * Mathf.Rad2Deg;
	}

    /// <summary>
    /// Inverse of GetArrowAngleDeg: 90 gives (0,1).
    /// </summary>
    public Vector2 GetArrowDir(float angleDeg)
    {
        angleDeg *= Mathf.Deg2Rad;
        return new Vector2(Mathf.Cos(angleDeg), Mathf.Sin(angleDeg));
    }

    public virtual Deck GetPlayerDeck()
    {
        return null;
    }

    public ControlArcher GetArcher()
    {
        return m_archer;
    }

    /// <summary>
    /// Builds an AI game state from the current board and checks whether any of its shot
    /// possibilities ends in a chain that contains the item.
    /// </summary>
    public bool IsItemObtainable(Item item)
    {
        GameStateAI gameState = new GameStateAI(this, m_opponentPlayer, new BoardPossibility(new PlayerPossibility(this), new PlayerPossibility(m_opponentPlayer), true), true, BoardAIFallMode.FullRespawn, true);
        foreach(BoardPossibility board in gameState.m_shootPossibilities)
        {
            if(board.m_lastChain.ContainsItem(item))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Without an opponent, the board holds only this player.
    /// </summary>
    public BoardPossibility GetCurrentBoard()
    {
        BoardPossibility board;
        if (m_opponentPlayer != null)
        {
            board = new BoardPossibility(new PlayerPossibility(this), new PlayerPossibility(m_opponentPlayer), true);
        }
        else
        {
            board = new BoardPossibility(new PlayerPossibility(this), null, true);
        }
        return board;
    }

    /// <summary>
    /// m_index is set first because ResetAllPowersCooldowns keys the cooldowns by it. The
    /// opponent's network status, when present, sets this score's maximum energy.
    /// </summary>
    public virtual void InitPlayer(int playerIndex, ControlPlayer opponent)
    {
		m_index = playerIndex;
        m_opponentPlayer = opponent;

        ResetArrowOrigin();
		m_numMoves = 0;

		// Score and combo
		m_score = new PlayerScore();
        if (opponent != null && opponent.m_playerNetworkStatus != null)
        {
            m_score.SetMaxEnergy(opponent.m_playerNetworkStatus.m_opponentEnergy);
        }
        m_currPowerAction = null;

        // Arrow
        m_arrowStatus = ArrowStatus.Blocked;
		m_aimingAngle = 90.01f;

        // Prepare yourself!
        InitArcher();
        ResetPowerLocks();
        ResetAllPowersCooldowns();
    }

    /// <summary>
    /// Runs only while no archer exists. The transform is reset before the prefab (loaded by model
    /// name from Resources) is parented, and the UIAppleFixer offset and scale are applied
    /// afterwards. The archer stays hidden until SetPlayerVisibility or ToggleArcherVisibility
    /// shows it.
    /// </summary>
    public virtual void InitArcher()
    {
        if (m_archer == null)
        {
            transform.localPosition = Vector3.zero;
            transform.localScale = Vector3.one;

            GameObject archer = (GameObject)Resources.Load("Archers/" + m_archerModel.ToString());
            GameObject instArcher = Instantiate<GameObject>(archer);
            m_archer = instArcher.GetComponent<ControlArcher>();
            m_archer.transform.parent = transform;
            m_archer.InitArcher(this is ControlPlayerHuman);

            ToggleArcherVisibility(false);

            m_arrowVisual = Instantiate(m_archer.m_archerArrowPrefab);
            m_arrowVisual.parent = m_archer.transform;
            m_arrowVisual.gameObject.SetActive(false);

            if (m_archer is ControlArcherBoAndKikki)
            {
                ((ControlArcherBoAndKikki)m_archer).SetArcherColor((ArcherColor)(Mathf.Max(m_archerColor, 0) % Enum.GetValues(typeof(ArcherColor)).Length));
            }

            // Apple position fixes
            transform.localPosition = UIAppleFixer.GetCharacterOffset_InGame();
            transform.localScale = UIAppleFixer.GetCharacterScale_InGame();
        }
    }

	/// <summary>
	/// Entering Resting also runs LeaveArrowStatus for whatever status the previous turn ended in.
	/// </summary>
	public virtual void StartTurn()
	{
		m_donePlayerAction = false;
        EnterArrowStatus(ArrowStatus.Resting);
    }

    public void ToggleArcherVisibility(bool option)
    {
        if (m_archer)
        {
            m_archer.gameObject.SetActive(option);
        }
    }

    /// <summary>
    /// The color is stored even when no archer exists, so a later InitArcher can apply it. The
    /// index wraps modulo the number of ArcherColor values.
    /// </summary>
    public virtual void SetArcherColor(int color)
    {
        m_archerColor = Mathf.Max(color, 0);
        if(m_archer != null)
        {
            if(m_archer is ControlArcherBoAndKikki)
            {
                ((ControlArcherBoAndKikki)m_archer).SetArcherColor((ArcherColor)(m_archerColor % Enum.GetValues(typeof(ArcherColor)).Length));
            }
        }
    }

    public ControlArcher GetControlArcher()
    {
        if (m_archer != null)
        {
            return m_archer;
        }
        return null;
    }

    public void DestroyArcher()
    {
        if (m_archer != false)
        {
            m_archer.transform.parent = null;
            Destroy(m_archer.gameObject);
            m_archer = null;
        }
    }

    /// <summary>
    /// With no archer, the whole player object is toggled instead of playing the enter or leave
    /// animation.
    /// </summary>
    public void SetPlayerVisibility(bool option)
    {
        if (m_archer)
        {
            if (!m_archer.isActiveAndEnabled)
            {
                m_archer.gameObject.SetActive(true);
            }
            if(option)
            {
                m_archer.EnterMatch();
            }    
            else
            {
                m_archer.LeaveMatch();
            }
        }
        else
        {
            gameObject.SetActive(option);
        }
    }

    public void ResetArrowOrigin()
    {
        Vector3 arrowOrigin = new Vector3(0.0f, -16.0f, 0.0f);
        if (ControlSpawnPoint.m_allSpawnPoints.Count > 0)
        {
            // The spawn point rotates with the round: with two spawn points, player 0 uses point 0
            // in round 0 and point 1 in round 1.
            arrowOrigin = ControlSpawnPoint.m_allSpawnPoints[(m_index + ManagerGame.instance.m_currRound) % ControlSpawnPoint.m_allSpawnPoints.Count].transform.position;
        }
    }

    // Implementations of EntityControl
    protected virtual void Start()
	{
		m_arrowStatus = ArrowStatus.Blocked;

		// Prepare vector lines
		m_arrowLineBackground = new VectorLine("ArrowLineBackground", m_arrowLinePoints, m_arrowTexBackground, m_arrowWidth, LineType.Discrete, Joins.None);
		m_arrowLineForeground = new VectorLine("ArrowLineForeground", m_arrowLinePoints, m_arrowTexForeground, m_arrowWidth, LineType.Discrete, Joins.None);
		m_arrowLineBackground.textureScale = 1.0f;
		m_arrowLineForeground.textureScale = 1.0f;

        // Hide arrow model
        if (m_arrowVisual != null)
        {
            m_arrowVisual.gameObject.SetActive(false);
        }
	}

    /// <summary>
    /// Hiding is decided only by the first alive target that is neither a bubble nor a flower. Its
    /// hidden value forces -1 when another player hid it, or when this player is computer or
    /// network controlled. Otherwise the shot is scored on a copy of the score, and the per-color
    /// difference is kept: next [5,2,0] against current [3,2,0] gives [2,0,0] and a sum of 2. Even
    /// in preview, each scored target receives SetGemPoints.
    /// </summary>
    protected virtual void UpdatePreviewPoints()
    {
        int[] pointsPreview = new int[3];
        int pointsPreviewSum = 0;
        bool showAsNegative = false;

        for (int i = 0; i < ControlTarget.m_allTargets.Count; i++)
        {
            int hiddenBy = 0;
            var target = ControlTarget.m_allTargets[i];
            if (target.IsTargetAlive() && !target.IsBubble() && !target.IsFlower())
            {
                if (target.IsHiddenValue() && (target.IsHiddenBy(out hiddenBy) != this || this is ControlPlayerComputer || this is ControlPlayerNetwork))
                {
                    showAsNegative = true;
                    break;
                }
                showAsNegative = false;
                break;
            }
        }

        // The cycle color changes when the integer part of the global time changes, e.g. time 7.4
        // with 3 cycle colors gives index 1.
        GameColor cycleColor = (GameColor)((int)Mathf.Floor(TimeBasedBase.m_timeGlobal) % GameColors.m_cycleColors.Length);
        if (!showAsNegative)
        {
            PlayerScore previewScore = m_score.GetCopy();

            AddAimTargetsToScore(m_arrowType, previewScore, m_arrowLineControl, true);

            int[] previewNextPoints = previewScore.GetColorsScoreNext();
            int[] playerPoints = m_score.GetColorsScoreNext();

            for (int i = 0; i < pointsPreview.Length; i++)
            {
                if (m_score.IsOpponentColorAlive(i))
                {
                    pointsPreview[i] = previewNextPoints[i] - playerPoints[i];
                    pointsPreviewSum += pointsPreview[i];
                }
                else
                {
                    // Colors the opponent no longer has are marked -1 and left out of the sum.
                    pointsPreview[i] = -1; // -1 will stop the aim point from drawing be drawn for this index
                }
            }
            m_lastPreviewAngle = m_aimingAngle;
            m_previewPoints = pointsPreview;
            m_previewPointsSum = pointsPreviewSum;
            m_previewCycleColor = cycleColor;
        }
        else
        {
            m_lastPreviewAngle = m_aimingAngle;
            m_previewPoints = pointsPreview;
            m_previewPointsSum = -1;
            m_previewCycleColor = cycleColor;
        }
    }

	protected virtual bool AllowAiming()
	{
		return !ManagerUIMain.instance.m_managerHUD.m_ingameHUDAnnounce.isActiveAndEnabled;
	}

	/// <summary>
	/// Adds to AllowAiming the requirement that the chat and confirm dialogs are hidden; Update
	/// clears the trail when this is false.
	/// </summary>
	protected bool ShowAiming()
    {
        return AllowAiming() && !ManagerUIMain.instance.m_managerHUD.m_dialogChat.isActiveAndEnabled && !ManagerUIMain.instance.m_dialogConfirm.isActiveAndEnabled;
    }

    /// <summary>
    /// A pivot warp moves the origin to its first end, so the traced path starts there and not at
    /// the player.
    /// </summary>
    public Vector3 GetAimOrigin()
	{
		// If ready to warp, change aim origin so it doesn't count underneath pivot
		if (m_playerWarp != null && m_playerWarp.m_type == WarpType.Pivot)
		{
			return m_playerWarp.m_warpA.position;
		}
		return m_arrowOrigin;
	}

    public void SetArrowType(ArrowType arrowType)
    {
        Console.Log("Arrow Type Changed: " + arrowType.ToString());
        m_arrowType = arrowType;
    }

	/// <summary>
	/// Multiplier on the on-screen line width in DrawArrowLine.
	/// </summary>
	public virtual float GetAimingThickness()
	{
		return 1.0f;
	}

	/// <summary>
	/// Multiplier on the texture scroll speed in DrawArrowLine.
	/// </summary>
	public virtual float GetAimingSpeed()
	{
		return 1.0f;
	}

	protected void DrawArrowLine(float deltaTime)
	{
		// Draw trail
		m_arrowTime += deltaTime * m_arrowLineSpeed * GetAimingSpeed();
		// The texture offset scrolls through one full repeat each time m_arrowTime grows by 1,
		// which takes a quarter second at speed 1.
		float texOffset = -(m_arrowTime % 1.0f);
		m_arrowLineBackground.textureOffset = texOffset;
		m_arrowLineForeground.textureOffset = texOffset;
		// The width scales with screen height against a 512 px reference: a 1024 px screen gives
		// 16 × 2 = 32.
		float thickness = (float)Screen.height / 512.0f * GetAimingThickness();
		m_arrowLineBackground.lineWidth = m_arrowWidth * thickness;
		m_arrowLineForeground.lineWidth = m_arrowWidth * thickness;
		m_arrowLineBackground.smoothColor = true;
		m_arrowLineForeground.smoothColor = true;

        Color arrowColorBG;
        Color arrowColorFC;

        if (this is ControlPlayerHuman)
        {
            if(GameColors.instance != null)
            {
                if (m_score.GetComboColor() != null)
                {
                    // The combo color indexes the line color arrays, capped at the last game color
                    // index.
                    arrowColorBG = GameColors.instance.m_arrowLineBackgroundColors[Mathf.Min(GameColors.instance.m_gameColors.Length - 1, (int)m_score.GetComboColor())];
                    arrowColorFC = GameColors.instance.m_arrowLineForegroundColors[Mathf.Min(GameColors.instance.m_gameColors.Length - 1, (int)m_score.GetComboColor())];
                }
                else
                {
                    // With no combo color, the last entry of each color array is used.
                    arrowColorBG = GameColors.instance.m_arrowLineBackgroundColors[GameColors.instance.m_arrowLineBackgroundColors.Length - 1];
                    arrowColorFC = GameColors.instance.m_arrowLineForegroundColors[GameColors.instance.m_arrowLineForegroundColors.Length - 1];
                }
            }
            else
            {
                arrowColorBG = Color.black;
                arrowColorFC = Color.white;
            }
            
        }
        else
        {
            // Non-human players get an almost invisible trail: background alpha 0.1 and foreground
            // alpha 0.
            arrowColorBG = Color.black;
            arrowColorFC = Color.gray;
            arrowColorBG.a = 0.1f;
            arrowColorFC.a = 0.0f;
        }

        m_arrowLineBackground.SetColor(arrowColorBG);
        m_arrowLineForeground.SetColor(arrowColorFC);
        m_arrowLineBackground.Draw();
		m_arrowLineForeground.Draw();
    }

	/// <summary>
	/// During Resting, Aiming or Cancelled, with no power active, the full path is retraced every
	/// frame into the m_arrowLine lists and drawn. The HUD preview is recalculated only when the
	/// angle or cycle color has changed. During Shooting, only the arrow model is placed, at the
	/// position FixedUpdate computed.
	/// </summary>
	protected virtual void Update()
	{
		// Control arrow during aim
		if (ManagerGame.instance.m_gameState == GameState.GameOver)
		{
			ClearShootTrail();
		}
		else
		{
			float deltaTime = Time.deltaTime;

			switch (m_arrowStatus)
			{
				case ArrowStatus.Resting:
				case ArrowStatus.Aiming:
				case ArrowStatus.Cancelled:
					if (m_currPowerAction == null && AllowAiming())
					{
						// Draw trail with preview bounce points
						bool dummy;
						Aim(GetAimOrigin(), m_aimingAngle, m_arrowMaxDist, m_arrowMaxBounce, out dummy, ref m_arrowLinePoints, ref m_arrowLineNormals, ref m_arrowLineControl);

						// Choose animation
						if (m_archer)
						{
							if (AllowAiming())
							{
								m_archer.AimAt(m_aimingAngle);
							}
							else
							{
								m_archer.Idle(false);
							}
						}

						DrawArrowLine(deltaTime);

						GameColor cycleColor = (GameColor)((int)Mathf.Floor(TimeBasedBase.m_timeGlobal) % GameColors.m_cycleColors.Length);
                        if (m_lastPreviewAngle != m_aimingAngle || m_previewCycleColor != cycleColor)
                        {
                            UpdatePreviewPoints();
                        }
                        if (m_previewPointsSum >= 0)
                        {
                            ManagerGame.instance.m_managerHUD.m_ingameHUDBar.UpdateAimPointsSum(m_previewPoints);
                        }
                        else
                        {
                            ManagerGame.instance.m_managerHUD.m_ingameHUDBar.UpdateAimPointsSum(new int[] { -1, -1, -1, -1 });
                        }
                    }
					else
					{
						ClearShootTrail();
					}
					break;

				case ArrowStatus.Shooting:
					// Draw animation
					m_arrowVisual.transform.position = m_shootPos;
					m_arrowVisual.transform.rotation = Quaternion.LookRotation(m_shootDir);

					// Cut trail
					ClearShootTrail();
					break;

				case ArrowStatus.Blocked:
					ClearShootTrail();
					break;

				case ArrowStatus.WaitForNextShoot:
					// Nothing to do
					break;
			}
			// This runs after the switch, so any open dialog hides the trail whatever the status.
			if (!ShowAiming())
			{
				ClearShootTrail();
			}
		}
	}

	/// <summary>
	/// Segments are the (even, odd) index pairs from Aim, and dist is the cumulative length up to
	/// each segment start. The entity stored at a segment start is the one hit at the end of the
	/// previous segment. Its callbacks fire once m_shootDist reaches that point. For example, with
	/// segments of 10 and 20, the entity at index 2 fires when m_shootDist reaches 10.
	/// </summary>
	protected virtual void FixedUpdate()
	{
		float deltaTime = Time.fixedDeltaTime;
		switch (m_arrowStatus)
		{
			case ArrowStatus.Shooting:
				// Animate arrow
				m_shootDist += m_shootSpeed * deltaTime;
				bool pathFinished = false;					// Has the arrow finished the array of movements?
				bool shouldHitTarget = false;				// Should we kill the poor target in front of us and bounce off?
				float dist = 0.0f;

				// Search each collision spot in the path until we find the latest one we crossed
				for (int stepIndex = 0; stepIndex < m_shootPathPoints.Count - 1; stepIndex += 2)
				{
					// First get direction and new opsition
					Vector3 vec = m_shootPathPoints[stepIndex + 1] - m_shootPathPoints[stepIndex];
					float length = vec.magnitude;
					// Zero-length segments never set the position or direction, but their hit
					// callbacks can still fire.
					if (length > 0.001f)
					{
						if (m_shootDist >= dist && m_shootDist <= (dist + length))
						{
							m_shootDir = vec / length;
							m_shootPos = m_shootPathPoints[stepIndex] + m_shootDir * (m_shootDist - dist);
						}
					}

					// Spot found, call bounce and obstacle accordingly
					if (m_shootDist >= dist)
					{
						if (m_shootPathIndex < stepIndex)
						{
							// Mark spot as crossed already
							m_shootPathIndex = stepIndex;

							// This uses Unity's object truth test, so null or destroyed entities
							// are skipped.
							if (m_shootPathControl[stepIndex])
							{
								bool tempDoubleBounce = m_shootPathControl[stepIndex].ArrowBounce();
								bool tempDoubleHit = m_shootPathControl[stepIndex].ArrowPierce(this);

								// Show trail left by warp hole
								if (m_shootPathControl[stepIndex] is ControlWarp && m_arrowTrailParticles != null)
								{
									m_arrowTrailParticles.Stop();
									m_arrowTrailParticles.Play();
								}

								// Show bounce explosion
								if (!(m_shootPathControl[stepIndex] is ControlWarp) && m_archer && m_archer.m_archerArrowBounceFx)
								{
									GameObject fx = ManagerGame.InstantiateFX(m_archer.m_archerArrowBounceFx, m_shootPathPoints[stepIndex], Quaternion.Euler(Vector3.forward)).gameObject;
									Destroy(fx, 2.0f);
								}

								if (m_archer)
								{
									m_archer.PlayArrowBounceSound();
								}

								// Cross obstacle when arrow hits
								if (m_shootPathControl[stepIndex].ArrowHit(this, m_shootPathPoints[stepIndex], m_shootPathNormals[stepIndex], m_isArrowInvincible))
								{
									// Target was within bounce length and must be killed
									shouldHitTarget = !tempDoubleBounce && !tempDoubleHit;
									pathFinished = m_shootPathControl[stepIndex] is ControlTarget;
								}
							}
						}
					}
					dist += length;
				}

				// Last hit
				if (m_shootDist > dist)
				{
					m_shootDist = dist;
					m_shootPos = m_shootPathPoints[m_shootPathPoints.Count - 1];
					if (m_shootPathIndex < m_shootPathPoints.Count - 1)
					{
						if (m_shootPathControl[m_shootPathPoints.Count - 1])
						{
							m_shootPathControl[m_shootPathPoints.Count - 1].ArrowHit(this, m_shootPathPoints[m_shootPathPoints.Count - 1], m_shootPathNormals[m_shootPathPoints.Count - 1], m_isArrowInvincible);
						}
					}
					shouldHitTarget = true;
					pathFinished = false;
				}

				// Finish movement
				if (shouldHitTarget)
				{
					// Prevent invincible arrows from ending their path when they bounce first/last
					if (!m_isArrowInvincible || (m_isArrowInvincible && !pathFinished))
					{
						InterceptArrow();
					}
				}
				break;
		}
	}

	/// <summary>
	/// Runs for the status being left, before m_arrowStatus changes. Entering Cancelled from inside
	/// the Shooting setup runs the Shooting cleanup here, because the status was already set to
	/// Shooting.
	/// </summary>
	protected virtual void LeaveArrowStatus(ArrowStatus nextStatus)
	{
		switch (m_arrowStatus)
		{
			case ArrowStatus.Aiming:
				m_arrowIndicator.gameObject.SetActive(false);
				m_touchOriginIndicator.gameObject.SetActive(false);
				ManagerGame.instance.m_managerHUD.m_ingameHUDBar.ResetAimPointsSum();
				break;

			case ArrowStatus.Shooting:
				if (m_archer != null && m_archer is ControlArcherBoAndKikki)
				{
					if (!KeepPlaying())
					{
						// Kiss if won big, pout if won little
						int roundPoints = m_score.GetCurrRoundPoints();
						// A final shot with 0–2 round points plays reaction 1, 3–7 plays reaction
						// 2, and anything higher plays reaction 3.
						if (roundPoints <= 2)
							m_archer.AfterShoot(1);
						else if (roundPoints <= 7)
							m_archer.AfterShoot(2);
						else
							m_archer.AfterShoot(3);
					}
					else
					{
						m_archer.Idle(true);
					}
				}

				// The particles are unparented so their trails keep playing after the arrow model
				// is deactivated below.
				ParticleSystem[] allParticles = m_arrowVisual.GetComponentsInChildren<ParticleSystem>();
				for (int i = 0; i < allParticles.Length; i++)
				{
					allParticles[i].transform.parent = null;
				}

				// Arrow explosion
				if (m_archer && m_archer.m_archerArrowHitTargetFx)
				{
					GameObject fx = ManagerGame.InstantiateFX(m_archer.m_archerArrowHitTargetFx, m_arrowVisual.transform.position, Quaternion.Euler(Vector3.forward)).gameObject;
					Destroy(fx, 2.0f);
				}

				m_arrowVisual.gameObject.SetActive(false);

                // Kill warp
                if (m_playerWarp)
                {
                    m_playerWarp.Die(null, false);
                    m_playerWarp = null;
                }

                ManagerGame.instance.WaitSimulation(KeepPlaying(), true, 0.25f);

				// Invincibility applies to one shot only.
				m_isArrowInvincible = false;

				break;
		}
	}

	/// <summary>
	/// The Shooting setup has an order. The extra-arrow count is reduced before the path is traced
	/// and scored, so an hourglass hit in this shot can set it back to 1 and make KeepPlaying true.
	/// The score is committed with isPreview false as soon as the shot starts. Without a raycast
	/// hit, Aim returns a single point and the shot becomes Cancelled.
	/// </summary>
	public virtual void EnterArrowStatus(ArrowStatus newStatus)
	{
		LeaveArrowStatus(newStatus);

        Console.Log("Player Entering On State: " + newStatus);
		m_arrowStatus = newStatus;
		switch (m_arrowStatus)
		{
            case ArrowStatus.Resting:
                m_arrowLinePoints.Clear();

                // Choose animation
                if (m_archer)
                {
                    m_archer.Idle(false);
                }
                break;

			case ArrowStatus.Aiming:
				m_arrowLinePoints.Clear();
				break;

			case ArrowStatus.Shooting:
				m_isArrowMovementDone = false;

				// Reset UI sum plume to next shot
				ManagerGame.instance.m_managerHUD.m_plumeFXSum.ResetPoints();

				// Play shoot sound
                ManagerSounds.Play("Arrow shoot");

				// Check invincible arrow
				if (m_playerWarp != null && m_playerWarp.m_type == WarpType.Pivot)
				{
					SetArrowInvincible();
				}

				// Start animation
				if (m_archer)
				{
					m_archer.Shoot(m_aimingAngle);
				}

                // Update count
                DiscountArrow();

				// Start movement
				bool dummy;
				Aim(GetAimOrigin(), m_aimingAngle, m_arrowMaxDist, m_arrowMaxBounce, out dummy, ref m_shootPathPoints, ref m_shootPathNormals, ref m_shootPathControl);
				if (m_shootPathPoints.Count >= 2)
				{
					m_shootDist = 0.0f;
					m_shootPathIndex = 0;
					Vector3 shootPos = GetAimOrigin();
					// z is forced to 0 so the arrow model lies in the board plane.
					m_shootPos = new Vector3(shootPos.x, shootPos.y, 0f);
					m_arrowVisual.transform.position = m_shootPos;
					m_arrowVisual.transform.rotation = Quaternion.LookRotation(m_shootDir);

					// Show arrow with trail going
					if (m_archer && m_archer.m_archerArrowTrailFx)
					{
						GameObject inst = GameObject.Instantiate(m_archer.m_archerArrowTrailFx.gameObject, m_arrowVisual.transform);
						m_arrowTrailParticles = inst.GetComponent<ParticleSystem>();
						// The trail effect is destroyed after 3 seconds, whether or not the shot
						// has ended.
						Destroy(inst, 3.0f);
					}

					m_arrowVisual.gameObject.SetActive(true);

					// Clear trail
					m_arrowLinePoints.Clear();

					// Predict points to gain during and after movement
					AddAimTargetsToScore(m_arrowType, m_score, m_shootPathControl, false);
				}
				else
				{
					// Abort trail, point to wrong place
					EnterArrowStatus(ArrowStatus.Cancelled);
				}
				break;

			case ArrowStatus.Cancelled:
				// Cut trail
				m_arrowLinePoints.Clear();
				break;
			case ArrowStatus.Blocked:
				m_arrowLinePoints.Clear();
				break;
			case ArrowStatus.WaitShootAck:
				m_arrowLinePoints.Clear();
				break;
			default:
				break;
		}
	}

	// Calculate points that the player will gain after the movement
	public void AddAimTargetsToScore(ArrowType type, PlayerScore score, List<ControlEntity> arrowControlPath, bool isPreview = false)
	{
        AddAimTargetsToScore(score, arrowControlPath, isPreview);
    }

    /// <summary>
    /// Targets are scored in path order. With getChains, each one expands to its breadth-first
    /// chain; otherwise only the target itself counts. A target that can chain and be taken goes
    /// into givenPoints even if its gem is worthless, so it is never scored twice. The first gem
    /// with value and color begins the combo. Bombs found this way are queued for the explosion
    /// pass.
    /// </summary>
    public void AddAimTargetsToScore(PlayerScore score, List<ControlEntity> arrowControlPath, bool isPreview = false, bool getChains = true)
    {
        List<ControlTarget> arrowTargetsPath = new List<ControlTarget>();
        for (int i = 0; i < arrowControlPath.Count; i++)
        {
            if (arrowControlPath[i] is ControlTarget)
            {
                arrowTargetsPath.Add((ControlTarget)arrowControlPath[i]);
            }
        }

        List<ControlTarget> givenPoints = new List<ControlTarget>();
        List<ControlTarget> bombsUsed = new List<ControlTarget>();
        bool beganCombo = false;
        for (int i = 0; i < arrowTargetsPath.Count; i++)
        {
            ControlTarget targetControl = arrowTargetsPath[i];
            if (givenPoints.Contains(targetControl))
                continue;

            if (getChains)
            {
                List<ControlTarget> possibilityChain = targetControl.GetBreadthFirstChain(false);
                for (int t = 0; t < possibilityChain.Count; t++)
                {
                    ControlTarget chainTarget = possibilityChain[t];
                    if (chainTarget.CanDoChain() && chainTarget.CanBeTaken())
                    {
                        Gem g = chainTarget.GetGem();
                        if (g.m_value > 0 && g.m_color != GameColor.Null)
                        {
                            // New combo reveiled on first gem collected in a shot
                            if (!beganCombo)
                            {
                                score.BeginCombo(g);
                                beganCombo = true;
                            }

                            int pointsAdded = 0;
                            // Compute full extra amount for holy water tile
                            int gemPoints = chainTarget.IsHolyWater() ? AddGem(score, g, true, !isPreview, !isPreview, out pointsAdded) : AddGem(score, g, true, !isPreview, !isPreview);
                            chainTarget.SetGemPoints(gemPoints, pointsAdded);
                        }
                        givenPoints.Add(chainTarget);

                        if (chainTarget.m_item != null && chainTarget.m_item.m_type == Item.Bomb)
                        {
                            bombsUsed.Add(chainTarget);
                        }
                    }
                }
            }
            else
            {
                ControlTarget chainTarget = targetControl;
                if (chainTarget.CanDoChain() && chainTarget.CanBeTaken())
                {
                    Gem g = chainTarget.GetGem();
                    if (g.m_value > 0 && g.m_color != GameColor.Null)
                    {
                        // New combo reveiled on first gem collected in a shot
                        if (!beganCombo)
                        {
                            score.BeginCombo(g);
                            beganCombo = true;
                        }

                        int pointsAdded = 0;
                        // Compute full extra amount for holy water tile
                        int gemPoints = chainTarget.IsHolyWater() ? AddGem(score, g, true, !isPreview, !isPreview, out pointsAdded) : AddGem(score, g, true, !isPreview, !isPreview);
                        chainTarget.SetGemPoints(gemPoints, pointsAdded);
                    }
                    givenPoints.Add(chainTarget);

                    if (chainTarget.m_item != null && chainTarget.m_item.m_type == Item.Bomb)
                    {
                        bombsUsed.Add(chainTarget);
                    }
                }
            }
        }

        // Only a real shot that scored something records the combo score, and the recorded score
        // is m_score.
        if (beganCombo && !isPreview)
        {
            ControlBoard.m_endComboScore = m_score;
        }

		// New points during bomb explosion
		List<ControlTarget> bombExplosionUsed = new List<ControlTarget>();
		// Bombs are handled as a queue, and bombExplosionUsed keeps each bomb from exploding more
		// than once when bombs set each other off.
		while (bombsUsed.Count > 0)
		{
			ControlTarget targetBomb = bombsUsed[0];
			bombsUsed.RemoveAt(0);
			if (bombExplosionUsed.Contains(targetBomb))
			{
				continue;
			}
			bombExplosionUsed.Add(targetBomb);
			if (targetBomb.m_targetPlace != null && targetBomb.CanDoChain())
			{
				// Check all neighbour tiles
				for (int i = 0; i < 4; i++)
				{
					TargetPlaceGame targetPlaceNeigh = (TargetPlaceGame)targetBomb.m_targetPlace.m_neighbours[i];
					while (targetPlaceNeigh != null)
					{
						ControlTarget targetTargetNeigh = targetPlaceNeigh.m_ctrlTarget;
						if (targetTargetNeigh != null)
						{
							if (!targetTargetNeigh.IsSmoke())
							{
								if (targetTargetNeigh.CanBeTaken())
								{
									if (targetTargetNeigh.m_item != null && targetTargetNeigh.m_item.m_type == Item.Bomb)
									{
										if (!bombExplosionUsed.Contains(targetTargetNeigh))
										{
											bombsUsed.Add(targetTargetNeigh);
										}
									}
									if (!givenPoints.Contains(targetTargetNeigh))
									{
										Gem g = targetTargetNeigh.GetGem();
										if (g.m_value > 0 && g.m_color != GameColor.Null)
										{
											int pointsAdded = 0;
											// Explosion hits add points but never collect special
											// items.
											int gemPoints = targetTargetNeigh.IsHolyWater() ? AddGem(score, g, true, false, !isPreview, out pointsAdded) : AddGem(score, g, true, false, !isPreview);
											targetTargetNeigh.SetGemPoints(gemPoints, pointsAdded);
										}
										givenPoints.Add(targetTargetNeigh);
									}
								}
								else if (!targetTargetNeigh.IsFrozen())
								{
									break;
								}
							}
						}
						targetPlaceNeigh = (TargetPlaceGame)targetPlaceNeigh.m_neighbours[i];
					}
				}
			}
		}
	}

	public void ResetAllPowersCooldowns()
	{
		foreach(var power in ManagerGame.instance.m_powers)
		{
			// Cooldowns are stored per player index.
			power.ResetCooldown(m_index);
		}
	}

	public void UpdateAllPowersCooldowns()
	{
		foreach (var power in ManagerGame.instance.m_powers)
		{
			// The current round is passed so each power can work out the cooldown left.
			power.UpdateCooldown(m_index, ManagerGame.instance.m_currRound);
		}
	}

	public void BlockPlayer()
	{
		m_arrowLinePoints.Clear();
		EnterArrowStatus(ArrowStatus.Blocked);
	}

	/// <summary>
	/// Each loop iteration appends the current segment start (position, normal, and the entity that
	/// led there), then raycasts. A hit appends exactly one more entry, so hitting iterations add
	/// start/hit pairs. Pierceable entities are moved to layer 1 for the rest of the trace and the
	/// arrow continues straight. Warps move the arrow to the exit position and direction. Other
	/// hits bounce while the budget lasts, or else stop the trace. Ghost arrows keep going through
	/// everything but walls. All changed layers are restored at the end.
	/// </summary>
	public int Aim(Vector2 pos, float angle, float maxDist, int maxBounces, out bool ghostArrow, ref List<Vector3> pathPoints, ref List<Vector3> pathNormals, ref List<ControlEntity> pathHits)
	{
		pathPoints.Clear();
		pathNormals.Clear();
		pathHits.Clear();

        Vector3 dirVec = GetArrowDir(angle);
        ghostArrow = m_playerWarp != null && m_playerWarp.m_type == WarpType.Pivot;

		// Get an origin away of the arrow to be easier to test for collision
		int wrapsAdj = 0;
		int wrapsOpp = 0;
		int ghostWrapsOpp = 0;
		int maxBounceOnGems = maxBounces;
		// The origin is pushed forward by the archer's trail offset, except without an archer or
		// with a pivot warp.
		Vector2 aimOrigin = m_archer == null || (m_playerWarp != null && m_playerWarp.m_type == WarpType.Pivot) ? pos : pos + (Vector2)(dirVec.normalized * m_archer.m_aimTrailOffset);
		if (m_playerWarp != null && m_playerWarp.GetWarpOrientation() == WarpOrientation.Inverted)
		{
			dirVec *= -1f;
		}

		// Make the arrow cross the warp holes until it reaches the first non warp obstacle
        Vector2 currPos = aimOrigin;
        Vector2 currNormal = dirVec;
		ControlEntity arrowLineControl = null;

		// For pivot, do another raycast until reached length
		Vector2 ghostPivotPos = aimOrigin;
		Vector2 ghostPivotNormal = dirVec;
		Dictionary<ControlEntity, int> oldObstaclesLayer = new Dictionary<ControlEntity, int>();

		bool shouldMove = true;
		while (shouldMove)
		{
			// Save line path details
			pathPoints.Add(currPos);
			pathNormals.Add(currNormal);
			pathHits.Add(arrowLineControl);

			// After the first adjacent warp crossing, a different layer mask is used.
			RaycastHit2D arrowLineHit = Physics2D.Raycast(ghostPivotPos, dirVec, maxDist, wrapsAdj == 0 ? m_arrowLayers : 70361856);
			if (arrowLineHit && arrowLineHit.transform != null)
			{
				// WARP: need to access parent in this case
				ControlEntity arrowLineControlSelect;
				if (arrowLineHit.transform.gameObject.layer == g_Globals.m_layerWarp || arrowLineHit.transform.gameObject.layer == g_Globals.m_layerWallWarp && wrapsOpp <= (ghostArrow ? ghostWrapsOpp : m_maxMoves))
				{
					arrowLineControlSelect = arrowLineHit.transform.parent.GetComponent<ControlEntity>();
				}
				else
				{
					arrowLineControlSelect = arrowLineHit.transform.GetComponent<ControlEntity>();
				}

				// Only obstacles influence in bounce
				if (arrowLineControlSelect && arrowLineControlSelect.ArrowPierce(this) && !oldObstaclesLayer.ContainsKey(arrowLineControlSelect))
				{
					// From now on, arrow will now use ghost mode
					if (arrowLineControlSelect.ArrowGhosting())
					{
						if (!ghostArrow)
						{
							// Remembers how many opposite warps had been crossed when ghost mode
							// began; this becomes the crossing limit applied to ghost arrows.
							ghostWrapsOpp = wrapsOpp;
						}
						ghostArrow = true;
					}

					// Pierce and keep going
					oldObstaclesLayer[arrowLineControlSelect] = arrowLineControlSelect.gameObject.layer;
					arrowLineControlSelect.gameObject.layer = 1;
					ghostPivotPos = arrowLineHit.point;
					ghostPivotNormal = arrowLineHit.normal;

					// Save line path details
					pathPoints.Add(ghostPivotPos);
					pathNormals.Add(ghostPivotNormal);
					pathHits.Add(arrowLineControlSelect);
				}
				else if (arrowLineControlSelect && arrowLineControlSelect is ControlWarp)
				{
					ControlWarp warp = (ControlWarp)arrowLineControlSelect;
					if (arrowLineHit.transform.gameObject.layer == g_Globals.m_layerWarp)
					{
						wrapsAdj++;
					}
					else
					{
						wrapsOpp++;
					}

					// Save line path details
					pathPoints.Add(arrowLineHit.point);
					pathNormals.Add(arrowLineHit.normal);
					pathHits.Add(arrowLineControlSelect);

					// Recalculate position and direction at warp
					ghostPivotPos = warp.GetWarpPosition(arrowLineHit.transform, arrowLineHit.point);
					dirVec = warp.GetWarpDirection(dirVec);
				}
				else
				{
					// Bounce otherwise
					if (!ghostArrow && maxBounceOnGems > 0 && (!(arrowLineControlSelect) || arrowLineControlSelect.ArrowBounce()))
					{
						Vector3 reflectedNormal = new Vector3(arrowLineHit.normal.x, arrowLineHit.normal.y, 0f);
						reflectedNormal.Normalize();
						ghostPivotPos = arrowLineHit.point;
						ghostPivotNormal = reflectedNormal;
						// Entities already set aside in this trace report pierce but land here,
						// and keep the current direction instead of reflecting.
						dirVec = !(arrowLineControlSelect) || !arrowLineControlSelect.ArrowPierce(this) ? Vector3.Reflect(dirVec, reflectedNormal) : dirVec;
						maxBounceOnGems--;

						// Save line path details
						pathPoints.Add(ghostPivotPos);
						pathNormals.Add(ghostPivotNormal);
						pathHits.Add(arrowLineControlSelect);
					}
					else
					{
						// Obstacle could not be neither passed nor bounced off, stop
						// (except for pivot)
						if (ghostArrow)
						{
							// Wall doesn't work at all for pivot
							if (arrowLineControlSelect is ControlWall)
							{
								shouldMove = false;
							}
							else
							{
								if (!oldObstaclesLayer.ContainsKey(arrowLineControlSelect))
								{
									oldObstaclesLayer[arrowLineControlSelect] = arrowLineControlSelect.gameObject.layer;
									arrowLineControlSelect.gameObject.layer = 1;
								}
							}
						}
						else
						{
							shouldMove = false;
						}

						ghostPivotPos = arrowLineHit.point;
						ghostPivotNormal = arrowLineHit.normal;

						// Save line path details
						pathPoints.Add(ghostPivotPos);
						pathNormals.Add(ghostPivotNormal);
						pathHits.Add(arrowLineControlSelect);
					}
				}

				// Save for next iteration
				currPos = ghostPivotPos;
				currNormal = ghostPivotNormal;
				arrowLineControl = arrowLineControlSelect;
			}
			else
			{
				shouldMove = false;
			}

			// Control durability
			if (maxBounceOnGems <= 0)
			{
				shouldMove = false;
			}
		}

		// Cleanup after everything's done
		foreach (var oldObstacle in oldObstaclesLayer)
		{
			oldObstacle.Key.gameObject.layer = oldObstacle.Value;
		}

		return (pathPoints.Count);
	}

	/// <summary>
	/// Special items are collected before the gem is added to the score.
	/// </summary>
	protected virtual int AddGem(PlayerScore score, Gem gem, bool useTempCombo, bool addSpecialItem, bool clampScore)
	{
		if (addSpecialItem)
		{
			AddSpecialItem(gem);
		}

        return (score.AddGem(gem, useTempCombo, true, false, clampScore));
	}

    protected virtual int AddGem(PlayerScore score, Gem gem, bool useTempCombo, bool addSpecialItem, bool clampScore, out int holyWaterPoints)
    {
        if (addSpecialItem)
        {
            AddSpecialItem(gem);
        }

        // The holy water points for the gem's color are read before the gem is added.
        holyWaterPoints = score.GetHolyWaterPoints(gem.m_color, 1);

        return (score.AddGem(gem, useTempCombo, true, true, clampScore));
    }

    protected virtual void AddSpecialItem(Gem gem)
	{
		// Only the hourglass has an effect: it grants an extra arrow.
		switch (gem.m_item)
		{
			case Item.Hourglass:
				AddArrow();
				break;
        }
	}

    /// <summary>
    /// Works on a copy, so m_score is left unchanged.
    /// </summary>
    public int GetGemValue(Gem gem, bool isHolyWaterActive = false)
    {
        return (m_score.GetCopy().AddGem(gem, false, true, isHolyWaterActive));
    }

	public virtual void AddSticker(int stickerIndex)
	{
		m_score.AddSticker(stickerIndex);
	}

	public virtual void AddKey()
	{
		m_score.AddKey();
	}

	/// <summary>
	/// Both outcomes run the Shooting cleanup in LeaveArrowStatus. Blocked ends the shots;
	/// WaitForNextShoot means an extra arrow remains.
	/// </summary>
	protected virtual void InterceptArrow()
	{

		if (m_archer)
		{
			m_archer.PlayArrowHitSound();
		}

		// Arrow should keep going if can consume another power
		m_isArrowMovementDone = true;
		if (IsMoveDone("0"))
		{
			EnterArrowStatus(ArrowStatus.Blocked);
		}
		else
		{
			EnterArrowStatus(ArrowStatus.WaitForNextShoot);
		}
	}

	public string GetLastActionCode()
	{
		return m_currActionCode;
	}

	public virtual float GetAimingAngle()
	{
		return m_aimingAngle;
	}

	/// <summary>
	/// One action is allowed per turn until StartTurn clears the flag. Code "0" is a shot whose
	/// parameter is the angle in degrees. Any code that Deck.ParsePowerCode accepts plays a power
	/// and blocks the arrow. Any other code returns false without setting the done flag, but
	/// m_currActionCode has already been overwritten.
	/// </summary>
	public virtual bool DoPlayerAction(string powerCode, string actionParam)
	{
		if (DonePlayerAction())
		{
			return false;
		}

		m_currActionCode = powerCode;

		if (powerCode == "0")
		{
			m_numMoves++;
			m_aimingAngle = float.Parse(actionParam);
			// The shot is started before any active power is cancelled.
			EnterArrowStatus(ArrowStatus.Shooting);

			// Cancel current power
			if (m_currPowerAction != null)
			{
				m_currPowerAction.ResetAction();
				m_currPowerAction.gameObject.SetActive(false);
				m_currPowerAction = null;
				ManagerGame.instance.m_managerHUD.CancelPowerLabel();
			}

			m_donePlayerAction = true;

			return true;
		}

		Elemental powerElement;
		Card powerCard;
		if (Deck.ParsePowerCode(powerCode, out powerElement, out powerCard))
        {

            // -- ADD CARD POSIBILITIES TO DECK FOR USE --
            this.GetPlayerDeck().AddCardsUsage(powerElement, powerCard);

            if (m_currPowerAction == null)
			{
				// Get power action component
				m_currPowerAction = ManagerGame.instance.GetPower(powerCode);
				m_currPowerAction.gameObject.SetActive(true);

                // Only show for AI since human player can see the card info before selection
                bool m_canShowData = true;
                if (this is ControlPlayerHuman)
                    m_canShowData = false;

				ManagerGame.instance.m_managerHUD.SetPowerLabel(this, m_currPowerAction, m_canShowData);
			}

			// Another action has began, replace with action pertinent
			if (m_currPowerAction.GetCode() != powerCode)
			{
				m_currPowerAction.gameObject.SetActive(false);
				m_currPowerAction = ManagerGame.instance.GetPower(powerCode);
				m_currPowerAction.gameObject.SetActive(true);
			}

			// Power was selected, forfeit arrow to move
			EnterArrowStatus(ArrowStatus.Blocked);

			m_currPowerAction.DoAction(this, actionParam);
			UseCardAnimation();

			// Prepare slow motion or any other power needs
			ManagerGame.instance.FadeBackground(0.5f, 0.75f);
			// The default slowdown is 0.25 s; warp holes use 1.5 s and earthquakes 3.5 s.
			float slowdownTime = 0.25f;
			switch(m_currPowerAction.GetPowerType())
			{
				case PowerType.WarpHole:
					slowdownTime = 1.5f;
					break;
				case PowerType.Earthquake:
					slowdownTime = 3.5f;
					break;
			}
			ManagerGame.instance.m_managerHUD.AnimatePowerCard();
			ManagerGame.instance.WaitSimulation(KeepPlaying(), false, slowdownTime);
                    
			m_donePlayerAction = true;

			return true;
		}

		return false;
	}

	public virtual void AddArrow()
	{
		// The count is capped at one extra arrow: 0 becomes 1, and 1 stays 1.
		m_extraArrows = Mathf.Min(1, m_extraArrows + 1);
	}

    public virtual void DiscountArrow()
    {
        m_extraArrows = Mathf.Max(0, m_extraArrows - 1);
    }

    // UTILS
    public bool KeepPlaying()
    {
        return !IsMoveDone("0");
    }

    public virtual void ResetMove()
    {
        m_extraArrows = 0;
	}

	/// <summary>
	/// Only the shot code "0" can leave the move unfinished; every other code counts as done.
	/// </summary>
	protected virtual bool IsMoveDone(string powerCode)
	{
		// Wait until no extra arrow remains
		if (powerCode == "0")
		{
			return m_extraArrows <= 0;
        }
        return true;
    }

    public void StopPlayer()
	{
        EnterArrowStatus(ArrowStatus.Blocked);
	}

	public void ClearShootTrail()
	{
		// Cut trail
		m_arrowLinePoints.Clear();
		// The lines are redrawn after their shared point list is cleared, which erases them from
		// the screen.
		if (m_arrowLineBackground != null)
		{
			m_arrowLineBackground.Draw();
		}
		if (m_arrowLineForeground != null)
		{
			m_arrowLineForeground.Draw();
        }
	}

    // Block/Unblock player input
    public void BlockInput(bool option)
	{
		// Nothing happens if the player is already in the requested state, so unblocking does not
		// reset a player who is aiming or shooting.
		if (option && m_arrowStatus == ArrowStatus.Blocked || !option && m_arrowStatus != ArrowStatus.Blocked)
		{
			return;
		}
		
		EnterArrowStatus(option ? ArrowStatus.Blocked : ArrowStatus.Resting);
		ClearShootTrail();
		m_arrowLineNormals.Clear();
        m_arrowLineControl.Clear();
    }

	/// <summary>
	/// This and the card animation methods below skip silently when no archer exists.
	/// </summary>
	public void ToggleCardSelectAnimation(bool option)
	{
		if(m_archer != null)
		{
			if (option)
			{
				m_archer.EnterCardSelection();
			}
			else
			{
				m_archer.LeaveCardSelection();
			}
		}
	}

	public void FocusCardAnimation()
	{
		if(m_archer != null)
		{
			m_archer.FocusCard();
		}
	}

	public void UnfocusCardAnimation()
	{
		if (m_archer != null)
		{
			m_archer.UnfocusCard();
		}
	}

	public virtual void UseCardAnimation()
	{
		if(m_archer != null)
		{
			m_archer.UsePower();
		}
	}

	public void FinishCardAnimation()
	{
		if(m_archer != null)
		{
			m_archer.EndPower();
		}
	}

    public void PlayVersusAnimation()
    {
        if (m_archer != null)
        {
            m_archer.PlayVersusAnimation();
        }
    }
}

/// <summary>
/// Kind of arrow a player shoots.
/// </summary>
public enum ArrowType
{
    /// <summary>
    /// This is the only value, and AddAimTargetsToScore ignores the type.
    /// </summary>
    Normal,
}
