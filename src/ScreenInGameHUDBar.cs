/*
 * Drives the in-match HUD for two players: score bars for each color, combo and star widgets,
 * portraits, turn and connection indicators, and an optional camera zoom on one side's bars. Score
 * changes reach each bar as a pending stacked amount, which UpdatePlayerTurn folds into filled
 * through ApplyStackToFill. ResetBars must run before play so the cached scores, the shared bar
 * maximum and the first-player marker start fresh. The zoom is a state machine that Update
 * advances each frame, but only after SetZoomMode picks a preset from 0 to 2; Start captures the
 * original camera values that every reset returns to.
 */
using UnityEngine;
using System.Linq;
using Core;

public class ScreenInGameHUDBar : ScreenBase 
{
	/// <summary>
	/// Phases run in order ZoomIn, Hold, ZoomOut, then back to Null, the idle state with both zoom
	/// widgets at unit scale.
	/// </summary>
	public enum BarZoomState
	{
		ZoomIn, 
		Hold,
		ZoomOut,
		Null
	}
	
	[Header("ScreenInGameHUDBar:", order = 2)]
	public UILabel m_scoreLabel;

	// Timer & Score
	public UIIngameHUDTimer m_timer;

	// Portraits
	public UIIngameHUDPortrait m_portraitLeft;
	public UIIngameHUDPortrait m_portraitRight;
	
	// Bars
	public UIIngameHUDBar[] m_p1Bars;
	public UIIngameHUDBar[] m_p2Bars;

	public UIWidget m_zoomLeft;
	public UIWidget m_zoomRight;

	// Combos
	public UIIngameHUDCombo m_p1Combo;
	public UIIngameHUDCombo m_p2Combo;

	// Stars
	public UIIngameHUDStars m_p1Stars;
	public UIIngameHUDStars m_p2Stars;
	public ParticleSystem[] m_p1StarsFX;
	public ParticleSystem[] m_p2StarsFX;

	// Power
	public UISelectedPower m_p1SelectedPower;
	public UILabel m_p1InstructionPowerLabel;
	public Transform m_p2TurnNotification;

	// CoR notification
	public UIWidget m_adjustOffset;
	public UIWidget m_badConnection;

	// Player Done notification
	public UIWidget m_p1TurnDone;
	public UIWidget m_p2TurnDone;

	/// <summary>
	/// Played from the start when a done icon is shown; the Off sets also decide how long to wait
	/// before the widget is disabled.
	/// </summary>
	public UITweener[] m_p1TurnDoneOn;
	public UITweener[] m_p2TurnDoneOn;

	public UITweener[] m_p1TurnDoneOff;
	public UITweener[] m_p2TurnDoneOff;
	
#region Private variables
	
	// Calc EndRound
	int[] m_p1PointsValue = new int[System.Enum.GetNames(typeof(GameColor)).Length - 1];
	int[] m_p2PointsValue = new int[System.Enum.GetNames(typeof(GameColor)).Length - 1];

	/// <summary>
	/// Number of the player whose turn came first since the last ResetBars; -1 until
	/// UpdatePlayerTurn records it.
	/// </summary>
	private int m_firstPlayer = -1;

#endregion
	
#region COLORS
	
	public Color m_barColorNormal;
	public Color m_barColorTimeOut;
	
	/// <summary>
	/// Only the active player's background is shown, and each turn change retargets it to the
	/// normal bar color and rewinds it.
	/// </summary>
	public TweenColor m_p1TweenBG;
	public TweenColor m_p2TweenBG;
	
#endregion

	
#region Zoom Mode

	/// <summary>
	/// Side to zoom: 0 scales m_zoomRight and uses positive x camera offsets, and any other value
	/// scales m_zoomLeft and mirrors the x offsets.
	/// </summary>
	private int m_zoomIndex = 0;

	private BarZoomState m_currZoomState = BarZoomState.Null;
	
	/// <summary>
	/// Row in the preset tables below; -1 disables zoom, so Update holds the cameras at their
	/// originals.
	/// </summary>
	private int m_zoomPresetIndex = -1;
	public float m_zoomTransitionTime;
	/// <summary>
	/// Hold counts this down but divides by m_zoomTransitionTime, so the Hold state still lasts
	/// exactly m_zoomHoldTime seconds.
	/// </summary>
	public float m_zoomHoldTime;
	private float m_zoomTimer = 0;
	private float m_zoomAmount = 0;
	public AnimationCurve m_zoomCurve;
	
	/// <summary>
	/// The four preset tables are parallel and indexed by m_zoomPresetIndex: widget scale, camera
	/// offsets, background FOV and main orthographic size. Example for preset 1 on the left side:
	/// scale 1.15, background camera toward (-4, 3), main camera toward (-2.6, 5.25).
	/// </summary>
	float[] m_zoomScalePresets = { 1.3f, 1.15f, 1.1f };

	Vector3[] m_bgCameraTgtPos = {	new Vector3(2.50f, 1.35f, 0), 
									new Vector3(4f, 3f, 0), 
									new Vector3(4f, 3f, 0), 
								};
	Vector3[] m_mainCameraTgtPos = {	new Vector3(4.25f, 7.50f, 0), 
										new Vector3(2.6f, 5.25f, 0f), 
										new Vector3(1.5f, 2.75f, 0f), 
									};
	float[] m_bgCameraFovs = {
								45.5f,		// 576x1024
								50f, 		// 480x854
								55f,		// 320x480
							};
	float[] m_mainCameraSizes = {
									19f, 	// 576x1024
									22f,	// 480x854
									24f,	// 320x480
								};

	public float m_zoomExtraAmount;
	/// <summary>
	/// A plume hit sets this to 1, and each frame it adds m_zoomExtraTimer * m_zoomExtraAmount to
	/// the scale, then drops by deltaTime; with an amount of 0.2, a frame at timer 0.5 adds 0.1. It
	/// only counts down in ZoomIn, Hold and ZoomOut, and the Null state zeroes it.
	/// </summary>
	private float m_zoomExtraTimer = 0; // Add extra amount for the bar zoom

	public Camera m_bgCamera  = null;
	public Camera m_fgCamera  = null;
	public Camera m_mainCamera  = null;

	/// <summary>
	/// Captured once in Start after the UIAppleFixer adjustment; the zoom lerps away from these
	/// values and back to them.
	/// </summary>
	private float m_bgCameraFovOriginal;
	private float m_mainCameraSizeOriginal;
	private float m_fgCameraFovOriginal;
#endregion

	bool firstRun = true;

	void Start()
	{
		if(firstRun)
		{
			firstRun = false;

			// Read before any zoom moves the cameras, because every later reset writes these
			// values back.
			m_mainCameraSizeOriginal = UIAppleFixer.AdjustCamOrthoSize(m_mainCamera.orthographicSize);
			m_bgCameraFovOriginal = UIAppleFixer.AdjustCamFOV_BG(m_bgCamera.fieldOfView);
			m_fgCameraFovOriginal = UIAppleFixer.AdjustCamFOV_FG(m_fgCamera.fieldOfView);

			//
			// Apply changes after the devicefix testing
			//
			m_adjustOffset.topAnchor.absolute = UIAppleFixer.GetTopBarOffsetY();
			m_adjustOffset.bottomAnchor.absolute = UIAppleFixer.GetTopBarOffsetY();
		}

	}

	
	//------------------------------
	// ZOOM MODE
	//------------------------------

	private void EnterZoomState(BarZoomState newState) 
	{
		// The outgoing state is cleaned up first. Leaving ZoomOut snaps both cameras back to their
		// original FOV, size and zero position, so a ZoomIn that starts during a zoom-out begins
		// from the unzoomed camera.
		LeaveZoomState (newState);

		m_currZoomState = newState;
		switch(newState) 
		{
		case BarZoomState.Null:
			// Reset scales
			m_zoomRight.transform.localScale = Vector3.one;
			m_zoomLeft.transform.localScale = Vector3.one;

			break;
		case BarZoomState.ZoomIn:
			// Reset timer
			m_zoomTimer = 0;
			break;
		case BarZoomState.Hold:
			// Reset timer
			m_zoomTimer = m_zoomHoldTime;
			break;
		// Counting down from the transition time makes m_zoomAmount run from 1 to 0, replaying the
		// ZoomIn curve in reverse.
		case BarZoomState.ZoomOut:
			// Reset timer
			m_zoomTimer = m_zoomTransitionTime;
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Only ZoomOut has exit work; other states leave the cameras where they are for the next
	/// state's first update to take over.
	/// </summary>
	private void LeaveZoomState(BarZoomState newState)
	{
		switch(m_currZoomState) 
		{
		case BarZoomState.Null: 
			break;
		case BarZoomState.ZoomIn: 
			break;
		case BarZoomState.Hold:
			break;
		case BarZoomState.ZoomOut:
			// Reset camera position
			m_bgCamera.fieldOfView = m_bgCameraFovOriginal;
			m_mainCamera.orthographicSize = m_mainCameraSizeOriginal;
			m_bgCamera.transform.localPosition = Vector3.zero;
			m_mainCamera.transform.localPosition = Vector3.zero;
			break;
		}
	}
	
	/// <summary>
	/// Moves the current zoom state forward by one frame. ZoomIn and ZoomOut pass the timer through
	/// m_zoomCurve and lerp widget scale, camera offset, FOV and size between unzoomed and the
	/// preset, while Hold pins them at the preset. Example: with a transition time of 0.5 s, ZoomIn
	/// is at amount 0.5 after 0.25 s; if the curve gives 0.5, preset 0 scales the widget to 1.15.
	/// </summary>
	private void UpdateZoomState()
	{
		float deltaTime = Time.deltaTime;

		switch(m_currZoomState) 
		{
		// Null holds the cameras at their originals every frame and drops any pending bump.
		case BarZoomState.Null: 

			m_zoomExtraTimer = 0;
			m_mainCamera.orthographicSize = m_mainCameraSizeOriginal;
			m_bgCamera.fieldOfView = m_bgCameraFovOriginal;
			m_fgCamera.fieldOfView = m_fgCameraFovOriginal;

			break;
		case BarZoomState.ZoomIn: 
			
			m_zoomTimer += deltaTime;
			// Progress can pass 1 on the last frame, which triggers the switch to Hold below.
			m_zoomAmount = m_zoomTimer / m_zoomTransitionTime;

			float zoomCameraAmount = m_zoomCurve.Evaluate(m_zoomAmount);
			float tgtScale = m_zoomScalePresets[m_zoomPresetIndex];
			if(m_zoomIndex == 0)
			{	
				// Right
				m_zoomRight.transform.localScale = Vector3.one * Mathf.Lerp(1 , tgtScale, zoomCameraAmount);
			}
			else
			{	
				// Left
				m_zoomLeft.transform.localScale = Vector3.one * Mathf.Lerp(1 , tgtScale, zoomCameraAmount);
			}

			// Camera transition
			Vector3 tgtBGCameraPos = new Vector3( (m_zoomIndex == 0)? m_bgCameraTgtPos[m_zoomPresetIndex].x : -m_bgCameraTgtPos[m_zoomPresetIndex].x , m_bgCameraTgtPos[m_zoomPresetIndex].y);
			Vector3 tgtMainCameraPos = new Vector3((m_zoomIndex == 0)? m_mainCameraTgtPos[m_zoomPresetIndex].x : -m_mainCameraTgtPos[m_zoomPresetIndex].x, m_mainCameraTgtPos[m_zoomPresetIndex].y);
			
			
			// Both cameras move out from local zero, the position that leaving ZoomOut restores.
			m_bgCamera.transform.localPosition = Vector3.Lerp(Vector3.zero, tgtBGCameraPos, zoomCameraAmount);
			m_mainCamera.transform.localPosition = Vector3.Lerp(Vector3.zero, tgtMainCameraPos, zoomCameraAmount);

			// Preset FOV and size go through the same UIAppleFixer adjustment as the originals, so
			// both ends of the lerp use the same scale.
			m_bgCamera.fieldOfView = Mathf.Lerp(m_bgCameraFovOriginal, UIAppleFixer.AdjustCamFOV_BG(m_bgCameraFovs[m_zoomPresetIndex]), zoomCameraAmount);
			m_mainCamera.orthographicSize = Mathf.Lerp(m_mainCameraSizeOriginal, UIAppleFixer.AdjustCamOrthoSize(m_mainCameraSizes[m_zoomPresetIndex]), zoomCameraAmount);

			// The bump is added after the lerp has set this frame's scale, so it rides on top of
			// the zoom instead of piling up across frames.
			if(m_zoomExtraTimer > 0)
			{
				if(m_zoomIndex == 0)
				{	
					// Right
					m_zoomRight.transform.localScale += Vector3.one * (m_zoomExtraTimer * m_zoomExtraAmount);
				}
				else
				{	
					// Left
					m_zoomLeft.transform.localScale += Vector3.one * (m_zoomExtraTimer * m_zoomExtraAmount);
				}
				m_zoomExtraTimer -= deltaTime;
			}
			
			if(m_zoomAmount >= 1.0f)
				EnterZoomState(BarZoomState.Hold);
			break;
		case BarZoomState.Hold:
			
			m_zoomTimer -= deltaTime;
			m_zoomAmount = m_zoomTimer / m_zoomTransitionTime;
			
			// The switch to ZoomOut happens before this frame's hold values are written; ZoomOut's
			// first update overwrites them.
			if(m_zoomAmount <= 0.0f)
				EnterZoomState(BarZoomState.ZoomOut);
			
			// Camera transition
			Vector3 tgtBGCameraPosHold = new Vector3( (m_zoomIndex == 0)? m_bgCameraTgtPos[m_zoomPresetIndex].x : -m_bgCameraTgtPos[m_zoomPresetIndex].x , m_bgCameraTgtPos[m_zoomPresetIndex].y);
			Vector3 tgtMainCameraPosHold = new Vector3((m_zoomIndex == 0)? m_mainCameraTgtPos[m_zoomPresetIndex].x : -m_mainCameraTgtPos[m_zoomPresetIndex].x, m_mainCameraTgtPos[m_zoomPresetIndex].y);

			m_bgCamera.transform.localPosition = tgtBGCameraPosHold;
			m_mainCamera.transform.localPosition = tgtMainCameraPosHold;

			m_bgCamera.fieldOfView = UIAppleFixer.AdjustCamFOV_BG(m_bgCameraFovs[m_zoomPresetIndex]);
			m_mainCamera.orthographicSize = UIAppleFixer.AdjustCamOrthoSize(m_mainCameraSizes[m_zoomPresetIndex]);

			// Once the bump has run out, Hold no longer writes the scale, so the scale keeps its
			// value from the end of ZoomIn.
			float holdAmount = m_zoomScalePresets[m_zoomPresetIndex];
			if(m_zoomExtraTimer > 0)
			{
				if(m_zoomIndex == 0)
				{	
					// Right
					m_zoomRight.transform.localScale = Vector3.one * holdAmount + (Vector3.one * (m_zoomExtraTimer * m_zoomExtraAmount));
				}
				else
				{	
					// Left
					m_zoomLeft.transform.localScale = Vector3.one * holdAmount + (Vector3.one * (m_zoomExtraTimer * m_zoomExtraAmount));
				}
				m_zoomExtraTimer -= deltaTime;
			}
		
			break;
		case BarZoomState.ZoomOut: 
			
			float tgtScaleOut = m_zoomScalePresets[m_zoomPresetIndex];
			
			// The timer falls from m_zoomTransitionTime, so the curve is read from 1 back to 0 and
			// scale, offsets, FOV and size retrace the zoom-in path.
			m_zoomTimer -= deltaTime;
			m_zoomAmount = m_zoomTimer / m_zoomTransitionTime;
			
			float zoomOutCameraAmount = m_zoomCurve.Evaluate(m_zoomAmount);
			
			if(m_zoomIndex == 0)
			{	
				// Right
				m_zoomRight.transform.localScale = Vector3.one * Mathf.Lerp(1.0f, tgtScaleOut, zoomOutCameraAmount);
			}
			else
			{	
				// Left
				m_zoomLeft.transform.localScale = Vector3.one * Mathf.Lerp(1.0f, tgtScaleOut, zoomOutCameraAmount);
			}
			
			// Camera transition
			Vector3 returnBGCameraPos = new Vector3( (m_zoomIndex == 0)? m_bgCameraTgtPos[m_zoomPresetIndex].x : -m_bgCameraTgtPos[m_zoomPresetIndex].x , m_bgCameraTgtPos[m_zoomPresetIndex].y);
			Vector3 returnMainCameraPos = new Vector3((m_zoomIndex == 0)? m_mainCameraTgtPos[m_zoomPresetIndex].x : -m_mainCameraTgtPos[m_zoomPresetIndex].x, m_mainCameraTgtPos[m_zoomPresetIndex].y);
			
			m_bgCamera.transform.localPosition = Vector3.Lerp(Vector3.zero, returnBGCameraPos, zoomOutCameraAmount);
			m_mainCamera.transform.localPosition = Vector3.Lerp(Vector3.zero, returnMainCameraPos, zoomOutCameraAmount);

			m_bgCamera.fieldOfView = Mathf.Lerp(m_bgCameraFovOriginal, UIAppleFixer.AdjustCamFOV_BG(m_bgCameraFovs[m_zoomPresetIndex]), zoomOutCameraAmount);
			m_mainCamera.orthographicSize = Mathf.Lerp(m_mainCameraSizeOriginal, UIAppleFixer.AdjustCamOrthoSize(m_mainCameraSizes[m_zoomPresetIndex]), zoomOutCameraAmount);

			if(m_zoomExtraTimer > 0)
			{
				if(m_zoomIndex == 0)
				{	
					// Right
					m_zoomRight.transform.localScale += Vector3.one * (m_zoomExtraTimer * m_zoomExtraAmount);
				}
				else
				{	
					// Left
					m_zoomLeft.transform.localScale += Vector3.one * (m_zoomExtraTimer * m_zoomExtraAmount);
				}
				m_zoomExtraTimer -= deltaTime;
			}

			
			// Entering Null resets both widgets to unit scale; leaving ZoomOut has already
			// restored the cameras.
			if(m_zoomAmount <= 0.0f)
				EnterZoomState(BarZoomState.Null);
			
			break;
		default:
			break;
		}

	}

	/// <summary>
	/// Does nothing until SetZoomMode has picked a preset. During ZoomIn or Hold only the side
	/// changes and the running zoom goes on; from Null or ZoomOut it restarts ZoomIn from zero.
	/// </summary>
	public void ZoomInPointsBar(int playerNum)
	{
		if(m_zoomPresetIndex >= 0)
		{
			m_zoomIndex = playerNum;
		
			if(m_currZoomState == BarZoomState.Null || m_currZoomState == BarZoomState.ZoomOut)
				EnterZoomState(BarZoomState.ZoomIn);
		}
	}
	
	
	// Update is called once per frame
	void Update () 
	{ 
		if(m_zoomPresetIndex >= 0)
		{
			UpdateZoomState();
		}
		else
		{	
			// With zoom disabled, FOV and orthographic size are held at their originals every
			// frame.
			m_mainCamera.orthographicSize = m_mainCameraSizeOriginal;
			m_bgCamera.fieldOfView = m_bgCameraFovOriginal;
			m_fgCamera.fieldOfView = m_fgCameraFovOriginal;
		}
	}
	
	
	/// <summary>
	/// Callers must pass -1 to disable zoom, or 0 to 2 to pick a row of the preset tables.
	/// </summary>
	public void SetZoomMode(int zoomIndex)
	{
		m_zoomPresetIndex = zoomIndex;
	}
	
	/// <summary>
	/// Bars are drawn to one shared maximum so both sides use the same scale: scores [3,5,2] and
	/// [4,1,7] give m_max 7 on every bar. With no players the bars are left alone, but portraits
	/// and icons are still reset. Max needs non-empty score arrays.
	/// </summary>
	public void ResetBars(ControlPlayer[] players)
	{
		int[] p1Points = null;
		int[] p2Points = null;

		m_p1PointsValue = new int[System.Enum.GetNames(typeof(GameColor)).Length - 1];
		m_p2PointsValue = new int[System.Enum.GetNames(typeof(GameColor)).Length - 1];

		// FIGURE OUT MAX VALUE BETWEEN P1/P2
		int maxValue = 0;
		// Clearing the marker lets the next UpdatePlayerTurn record who starts.
		m_firstPlayer = -1;
		if(players.Length > 0)
		{
			p1Points = players[0].m_score.GetVisualScore();
			maxValue = p1Points.Max();

			if(players.Length > 1)
			{
				p2Points = players[1].m_score.GetVisualScore();
				maxValue = Mathf.Max(maxValue, p2Points.Max());
			}
		}

		// Loops Gem.m_numGemTypes times, so the bar, star, FX and score arrays need at least that
		// many entries.
		for(int i = 0 ; i < Gem.m_numGemTypes; i++)
		{
			m_p1Stars.m_stars[i] = false;
			m_p2Stars.m_stars[i] = false;

			// Player 1
			if(p1Points != null)
			{
				m_p1Bars[i].m_barColor = (GameColor)i;
				m_p1Bars[i].m_stacked = 0;
				m_p1Bars[i].m_max = maxValue;
				m_p1Bars[i].m_total = p1Points[i];
				// Total and filled both start at the score with nothing stacked, so the bar shows
				// no pending change.
				m_p1Bars[i].m_filled = p1Points[i];

				// Star FX entries may be unassigned; assigned ones are paused and cleared so no
				// old particles remain.
				if(m_p1StarsFX[i] != null)
				{
					m_p1StarsFX[i].Pause();
					m_p1StarsFX[i].Clear();
				}

				// Seeding the cache with the same values means UpdateScoreBars reacts only to
				// later changes.
				m_p1PointsValue[i] = p1Points[i];
				
				NGUITools.SetActive(m_p1Bars[i].gameObject, true);
			}
			
			// Player 2
			if(p2Points != null)
			{
				m_p2Bars[i].m_barColor = (GameColor)i;
				m_p2Bars[i].m_stacked = 0;
				m_p2Bars[i].m_max = maxValue;
				m_p2Bars[i].m_total = p2Points[i];
				m_p2Bars[i].m_filled = p2Points[i];

				if(m_p2StarsFX[i] != null)
				{
					m_p2StarsFX[i].Pause();
					m_p2StarsFX[i].Clear();
				}

				m_p2PointsValue[i] = p2Points[i];
				
				NGUITools.SetActive(m_p2Bars[i].gameObject, true);
			}
		}
		
		// Default Portraits
		m_portraitLeft.ResetPortrait();
		m_portraitRight.ResetPortrait();

		ToggleBadConnectionIcon(false);

		m_p1TurnDone.enabled = false;
		m_p2TurnDone.enabled = false;
	}
	
	public void UpdatePowerSelected(ActionPower power, bool opponent)
	{
		// The instruction text is looked up under "CardInstruc_" plus the power's code.
		m_p1InstructionPowerLabel.text  = Localization.Get("CardInstruc_"+ power.GetCode());
		m_p1SelectedPower.SetupSelectedPower(power, opponent);
	}

	/// <summary>
	/// Records new scores as a pending change instead of filling the bar: stacked becomes the new
	/// value minus what is already filled. Example: filled 4 and a new score of 7 give stacked 3,
	/// which ApplyStackToFill adds later. points must not be longer than the bar and cache arrays.
	/// </summary>
	public void UpdateScoreBars(int playerNum, int[] points)
	{
		if(playerNum == 1)
		{
			for(int i = 0 ; i < points.Length; i++)
			{
				if(m_p1PointsValue[i] != points[i])
				{
					m_p1PointsValue[i] = points[i];
					m_p1Bars[i].m_stacked = m_p1PointsValue[i] - m_p1Bars[i].m_filled;
				}
			}
		}
		else if(playerNum == 2)
		{
			for(int i = 0 ; i < points.Length; i++)
			{
				if(m_p2PointsValue[i] != points[i])
				{
					m_p2PointsValue[i] = points[i];
					m_p2Bars[i].m_stacked = m_p2PointsValue[i] - m_p2Bars[i].m_filled;
				}
			}
		}
		else
		{
			Console.LogError("PLAYER NUM OUT OFF RANGE!!");
		}
	}
	
	/// <summary>
	/// A plume from one player drains the opponent's bar of that color: player 1 hits player 2's
	/// bars and the right portrait, and player 2 hits player 1's bars and the left portrait. Each
	/// call also restarts the one-second zoom bump.
	/// </summary>
	public void UpdateScoreBarsWithPlume(int playerNum, int points, GameColor color)
	{
		m_zoomExtraTimer = 1;
		
		int colorIndex = (int)color;
		
		if(playerNum == 1)
		{
			// Positive points shake the bar and tint the portrait; zero or negative points only
			// pulse the bar.
			if(points > 0)
			{
				m_p2Bars[colorIndex].ShakeBar();
				m_portraitRight.RedTint();
				m_portraitRight.ActivateVeins(true);

			}
			else
			{	
				m_p2Bars[colorIndex].PulseBar();
			}
			
			m_p2Bars[colorIndex].FlashBar();
			m_portraitRight.ZoomIn();

			m_p2PointsValue[colorIndex] -= points;

			// The int is compared with 0.05, so any result of zero or less is set to 0. Example:
			// cached 5 minus 3 points gives 2, and with filled 5 the bar gets stacked -3, a
			// pending drain.
			if(m_p2PointsValue[colorIndex] < 0.05f) {

			    m_p2PointsValue[colorIndex] = 0;
            }

            m_p2Bars[colorIndex].m_stacked = m_p2PointsValue[colorIndex] - m_p2Bars[colorIndex].m_filled;

        }
		else if(playerNum == 2)
		{
			if(points > 0)
			{
				m_p1Bars[colorIndex].ShakeBar();
				m_portraitLeft.RedTint();
				m_portraitLeft.ActivateVeins(false);

			}
			else
			{	
				m_p1Bars[colorIndex].PulseBar();
			}
			
			m_p1Bars[colorIndex].FlashBar();
			m_portraitLeft.ZoomIn();

			m_p1PointsValue[colorIndex] -= points;

            if (m_p1PointsValue[colorIndex] < 0.05f)
            {
                m_p1PointsValue[colorIndex] = 0;
            }

            m_p1Bars[colorIndex].m_stacked = m_p1PointsValue[colorIndex] - m_p1Bars[colorIndex].m_filled;


		}
		else
		{
			Console.LogError("PLAYER NUM OUT OFF RANGE!!");
		}
	}
	
	public void UpdateComboBars(int playerNum, int comboMult, GameColor? comboColor)
	{
		if(playerNum == 1)
		{
			m_p1Combo.m_level = comboMult;
			// A null combo color is stored as GameColor.Null.
			m_p1Combo.m_color = comboColor ?? GameColor.Null;
		}
		else if(playerNum == 2)
		{
			m_p2Combo.m_level = comboMult;
			m_p2Combo.m_color = comboColor ?? GameColor.Null;
		}
		else
		{
			Console.LogError("PLAYER NUM OUT OFF RANGE!!");
		}
	}

	
	public void TogglePortraitDesperate(int playerNum, bool option)
	{
		// Player 2 maps to the right portrait and player 1 to the left, the same routing the plume
		// uses.
		if(playerNum == 2)
		{	
			m_portraitRight.ToggleRedTintPulse(option);
		}
		else if(playerNum == 1)
		{
			m_portraitLeft.ToggleRedTintPulse(option);
		}
		else
		{
			Console.LogError("PLAYER NUM OUT OFF RANGE!!");
		}
	}
	
	/// <summary>
	/// Only player numbers 1 and 2 are handled; others are logged. The active player's background,
	/// and for player 2 the turn notice, are shown, except at end of match. The first player seen
	/// after ResetBars is stored, and each valid call folds all pending stacked amounts of both
	/// sides into filled.
	/// </summary>
	public void UpdatePlayerTurn(int playerNum, bool endOfMatch)
	{
		if(playerNum > 0 && playerNum < 3)
		{
			NGUITools.SetActive(m_p1TweenBG.gameObject, playerNum == 1 && endOfMatch == false);
			NGUITools.SetActive(m_p2TweenBG.gameObject, playerNum == 2 && endOfMatch == false);
			
			// Both tweens are retargeted and rewound, the hidden one too, so whichever is shown
			// next starts from its beginning.
			m_p1TweenBG.to = m_barColorNormal;
			m_p2TweenBG.to = m_barColorNormal;
			
			m_p1TweenBG.ResetToBeginning();
			m_p2TweenBG.ResetToBeginning();
			
			NGUITools.SetActive(m_p2TurnNotification.gameObject, playerNum == 2 && endOfMatch == false);
			
			m_portraitLeft.m_isActive = (playerNum == 1);
			m_portraitRight.m_isActive = (playerNum == 2);


			if(m_firstPlayer < 0) m_firstPlayer = playerNum;

			ApplyStackToFill(m_firstPlayer  == playerNum);


        }
		else
		{
			Console.LogError("PLAYER NUM OUT OF RANGE: " + playerNum);
		}
	}
	
	public void UpdateAimPointsSum(int[] points)
	{
		// Needs an AimingPointsSum component on the score label's object.
		m_scoreLabel.GetComponent<AimingPointsSum>().SetPoints(points);
	}
	
	public void ResetAimPointsSum()
	{
		m_scoreLabel.GetComponent<AimingPointsSum>().ResetPoints();
	}
	
	/// <summary>
	/// Logs and returns null for player numbers other than 1 or 2, so callers must check the
	/// result.
	/// </summary>
	public UIIngameHUDBar GetScoreBarColor(int playerNum, GameColor color)
	{
		if(playerNum == 1)
		{
			return m_p1Bars[(int)color];
		}
		else if(playerNum == 2)
		{
			return m_p2Bars[(int)color];
		}
		else 
		{

			Console.LogError("PLAYER NUM OUT OFF RANGE!!");
			return null;
		}
	}

	/// <summary>
	/// Uses the same player routing and null result as GetScoreBarColor, indexing star elements by
	/// color.
	/// </summary>
	public UIIngameHUDStars.UIIngameHUDStarsElement GetStarColor(int playerNum, GameColor color)
	{
		if(playerNum == 1)
		{
			return m_p1Stars.m_elements[(int)color];
		}
		else if(playerNum == 2)
		{
			return m_p2Stars.m_elements[(int)color];
		}
		else 
		{
			
			Console.LogError("PLAYER NUM OUT OFF RANGE!!");
			return null;
		}
	}

	/// <summary>
	/// Adds each stacked amount into filled and clears it, for every color of both players; filled
	/// 5 with stacked -3 leaves filled 2.
	/// </summary>
	private void ApplyStackToFill(bool endTurn)
	{
		for(int i = 0 ; i < Gem.m_numGemTypes; i++)
		{
			m_p1Bars[i].m_filled += m_p1Bars[i].m_stacked;
			m_p1Bars[i].m_stacked = 0;

			m_p2Bars[i].m_filled += m_p2Bars[i].m_stacked;
			m_p2Bars[i].m_stacked = 0;
        }
	}
	
	/// <summary>
	/// Bars of colors flagged dead are emptied, but nothing happens at tutorial step 0 when
	/// ManagerTutorial.m_pawsBadShoot is set. Both flag arrays need at least Gem.m_numGemTypes
	/// entries.
	/// </summary>
	public void EndRoundVisualUpdate(bool[] deadColorsP1, bool[] deadColorsP2)
	{
		if((int)ManagerTutorial.instance.GetCurStep() == 0 && ManagerTutorial.m_pawsBadShoot)
		{
			return;
		}
		
		for (int i = 0 ; i < Gem.m_numGemTypes; i++)
		{
			if(deadColorsP1[i])
			{
				m_p1Bars[i].m_total = 0;
				m_p1Bars[i].m_stacked = 0;
				m_p1Bars[i].m_filled = 0;
			}
			
			if(deadColorsP2[i])
			{
				m_p2Bars[i].m_total = 0;
				m_p2Bars[i].m_stacked = 0;
				m_p2Bars[i].m_filled = 0;
			}
		}
	}

	public void ToggleBadConnectionIcon(bool option)
	{
		m_badConnection.enabled = option;
	}

	/// <summary>
	/// Showing is skipped if the widget is already enabled, so its entry tweens don't restart.
	/// Hiding plays the exit tweens and disables the widget after the longest of their durations,
	/// or 0 if none are assigned.
	/// </summary>
	public void TogglePlayerCheckIcon(int playerNum, bool option)
	{
		if(playerNum == 1)
		{	
			if(option)
			{
				if(m_p1TurnDone.enabled) return;

				foreach(UITweener tw in m_p1TurnDoneOn)
				{
					if(tw != null)
					{
						tw.ResetToBeginning();
						tw.PlayForward();
					}
				}

				m_p1TurnDone.enabled = true;
			}
			else
			{
				float maxTimer = 0;
				foreach(UITweener tw in m_p1TurnDoneOff)
				{
					if(tw != null)
					{
						tw.ResetToBeginning();
						tw.PlayForward();

						if(tw.duration > maxTimer)
							maxTimer = tw.duration;
					}
				}

				// The widget is checked again because it may be destroyed before the delay ends.
				ManagerGame.instance.ExecDelayed(maxTimer, delegate
				{
					if(m_p1TurnDone != null)
						m_p1TurnDone.enabled = false;
				});
			}
		}
		else if(playerNum == 2)
		{
			if(option)
			{
				if(m_p2TurnDone.enabled) return;

				foreach(UITweener tw in m_p2TurnDoneOn)
				{
					if(tw != null)
					{
						tw.ResetToBeginning();
						tw.PlayForward();
					}
				}

				m_p2TurnDone.enabled = true;
			}
			else
			{
				float maxTimer = 0;
				foreach(UITweener tw in m_p2TurnDoneOff)
				{
					if(tw != null)
					{
						tw.ResetToBeginning();
						tw.PlayForward();

						if(tw.duration > maxTimer)
							maxTimer = tw.duration;
					}
				}

				ManagerGame.instance.ExecDelayed(maxTimer, delegate
				{
					if(m_p2TurnDone != null)
						m_p2TurnDone.enabled = false;
				});
			}
		}
		else
		{
			Console.LogError("PLAYER NUM OUT OFF RANGE!!");
		}
	}
}
