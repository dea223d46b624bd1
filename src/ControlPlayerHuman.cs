/*
 * Turns touch input into aiming, shooting and power use for the local player, under a two-step or
 * single-step control scheme. Each frame, Update calls GetArrowDist, which averages touches
 * through GetPlayerSingleTouch, smooths the position and converts it to a clamped angle. Update
 * then steps the arrow state machine from Resting to Aiming and on to a shot or Cancelled. Online,
 * shots and powers are sent first and may wait for an acknowledgement. FixedUpdate fills an aiming
 * history that single-step shots average, and status changes advance the tutorial.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class ControlPlayerHuman : ControlPlayer
{
	// Control types
	public enum ControlScheme
	{
		TwoSteps,
		SingleStep,
	}

	public enum TouchResult
	{
		None,
		InGame,
		HUD,
		Cancel,
	}

	/// <summary>
	/// Static, so all instances share one scheme; Start copies each instance's m_setControlScheme
	/// into it, so the last human player to start decides it.
	/// </summary>
	public static ControlScheme m_controlScheme = ControlScheme.SingleStep;
	public ControlScheme	m_setControlScheme = ControlScheme.TwoSteps;

	public Transform		m_cantTouchParticles;
	private Transform		m_cantTouchParticlesInstance;

	/// <summary>
	/// The history is a ring buffer of 8 angles; sampling skips the newest 4, so the averaged angle
	/// lags the live aim by a few physics steps.
	/// </summary>
	private const int		m_aimingHistMaxSamples = 8;
	private const int		m_aimingHistDiscardSamples = 4;
	private float[]			m_aimingHist = new float[m_aimingHistMaxSamples];
	private int				m_aimingHistTotal;

	public Text				m_testLabel;

	private Vector3 		m_firstTouchPos = Vector3.zero;
	private Vector3 		m_lastTouchPos = Vector3.zero;
	private float 			m_arrowDetectMinRadius = 1.0f;
	private float 			m_arrowDetectMaxRadius = 50.0f;

	private float 			m_touchTimer;
	private bool			m_dontShoot = true;
	private bool 			m_didTouchHUD;

	public float 			m_maxForceDistance = 5.0f; // arrow max speed distance
	public float 			m_controlCancelGapY = 5.0f;
	private const float		m_aimWaitTime = 0.5f;
	private float			m_aimTimer;

	private bool		 	m_hasSmoothTouchPos;
	private Vector3			m_smoothTouchPos = Vector3.zero;

	/// <summary>
	/// The total keeps counting past 8 and the modulo wraps the write slot, so the newest angle
	/// overwrites the oldest.
	/// </summary>
	public void AddToAimingHist(float angle)
	{
		m_aimingHist[m_aimingHistTotal % m_aimingHistMaxSamples] = angle;
		m_aimingHistTotal++;
	}

	/// <summary>
	/// Clearing the count is enough, because GetAimingHistSampled only reads slots written since
	/// the reset.
	/// </summary>
	public void ResetAimingHist()
	{
		m_aimingHistTotal = 0;
	}

	/// <summary>
	/// Averages the recorded angles other than the newest 4. With 10 recorded, the slots hold
	/// entries 2 to 9; the loop reads slots 2 to 5 and divides by 4. With 4 or fewer entries it
	/// returns the live m_aimingAngle.
	/// </summary>
	public float GetAimingHistSampled()
	{
		int samples = Mathf.Min(m_aimingHistTotal, m_aimingHistMaxSamples);
		if(samples > m_aimingHistDiscardSamples)
		{
			float sum = 0.0f;
			float divider = samples - m_aimingHistDiscardSamples;
			for(; samples > m_aimingHistDiscardSamples; samples--)
			{
				float angle = m_aimingHist[(m_aimingHistTotal - samples) % m_aimingHistMaxSamples];
				sum += angle;
			}
			sum /= divider;
			return sum;
		}
		else
		{
			return m_aimingAngle;
		}
	}

	/// <summary>
	/// Speed is 1.5 when the lagged average equals the live angle and falls linearly to 0 once they
	/// differ by 2 or more; a difference of 1 gives 0.75.
	/// </summary>
	public override float GetAimingSpeed()
	{
		return Mathf.Lerp(0.0f, 1.5f, Mathf.Clamp(1.0f - (Mathf.Abs(GetAimingHistSampled() - m_aimingAngle) / 2.0f), 0.0f, 1.0f));
	}

	protected override void Start()
	{
		base.Start();
		m_controlScheme = m_setControlScheme;
	}

	public override void InitArcher()
	{
		// After base setup, the archer colour is gameColor modulo the number of ArcherColor
		// values, so any stored index maps to a defined colour.
		base.InitArcher();

		((ControlArcherBoAndKikki)m_archer).SetArcherColor((ArcherColor)(PlayerProfile.gameData.info.gameColor % Enum.GetValues(typeof(ArcherColor)).Length));
	}

	public override void StartTurn()
	{
		// Restarts the Resting wait, so no touch can begin aiming until m_aimWaitTime has passed
		// this turn.
		m_aimTimer = 0.0f;
		TimeBasedBase.SetTimerPause(false);
		base.StartTurn();
	}

	/// <summary>
	/// Any hit on either UI layer counts, so the order of RaycastAll's hits does not matter.
	/// </summary>
	public bool HitUIButton(Vector3 pos)
	{
		Ray ray = UICamera.mainCamera.ScreenPointToRay(pos);
		RaycastHit[] hits = Physics.RaycastAll(ray, Mathf.Infinity);
		foreach(RaycastHit hit in hits)
		{
			if(hit.collider.gameObject.layer == g_Globals.m_layerUI)
			{
				return true;
			}
			else if(hit.collider.gameObject.layer == g_Globals.m_layerUIFront)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Averages all touches into one world x/y and classifies them: HUD if any touch lies over UI,
	/// otherwise InGame. It returns None with no touches or outside the in-game UI state. Touches
	/// at world x 2 and 4 give x 3.
	/// </summary>
	public TouchResult GetPlayerSingleTouch(out Vector3 worldPos)
	{		
		TouchResult result = TouchResult.None;
		int count = 0;
		worldPos = Vector3.zero;

		if(ManagerUIMain.instance.GetCurrUIState() != UIState.InGame)
		{
			return TouchResult.None;
		}
		foreach(Touch touch in Input.touches)
		{
			if(HitUIButton(new Vector3(touch.position.x, touch.position.y, -UICamera.mainCamera.transform.position.z)))
			{
				result = TouchResult.HUD;
			}
			else if(result == TouchResult.None)
			{
				result = TouchResult.InGame;
			}
			Vector3 distToScreen = new Vector3(touch.position.x, touch.position.y, -Camera.main.transform.position.z);
            Vector3 pos = Camera.main.ScreenToWorldPoint(distToScreen);

            worldPos.x += pos.x;
            worldPos.y += pos.y;

			count++; 
		}
     	if(count > 0)
     	{
			worldPos = worldPos / count;
			// Play can't touch fx when player is not allow to play
			if((ManagerGame.instance.m_players[ManagerGame.instance.m_currPlayerIndex] is ControlPlayerHuman == false) 
				&& result != TouchResult.HUD && m_cantTouchParticlesInstance == null)
			{
				// The stored instance stays non-null until its 1-second destroy, which stops a new
				// effect and sound every frame while a touch is held.
				ManagerSounds.Play("Button close");
				m_cantTouchParticlesInstance = ManagerGame.InstantiateFX(m_cantTouchParticles, worldPos + new Vector3(0, 0, -4), Quaternion.LookRotation(Vector3.forward));
				GameObject.Destroy(m_cantTouchParticlesInstance.gameObject, 1.0f);
			}
		}
	
		return result;
	}

	// Activate power mode for player.
	// PowerType.None to cancel power mode.
	public void ActivatePowerMode(PowerType powerType)
	{		
		// None hides and resets the current power and clears the HUD label; any other type swaps
		// in the power from ManagerGame.
		if(powerType == PowerType.None)
		{
			if(m_currPowerAction != null)
			{
				m_currPowerAction.ResetAction();
				m_currPowerAction.gameObject.SetActive(false);
			}
			m_currPowerAction = null;
			ManagerGame.instance.m_managerHUD.CancelPowerLabel();
		}
		else
		{
			FocusCardAnimation();
			
			// Disable action and reset circles, charge again. (if any)
			if(m_currPowerAction != null)
			{
				// Only hidden, without the ResetAction call the cancel branch makes.
				m_currPowerAction.gameObject.SetActive(false);
			}			
			
			// Setup action with passed powerType and enable it.			
			m_currPowerAction = ManagerGame.instance.GetPower(powerType);
			m_currPowerAction.gameObject.SetActive(true);
		}
	}
	
	public ActionPower GetActivePowerMode()
	{
		return m_currPowerAction;
	}
	
	// Get arrow angle and position based on current touch position/
	private TouchResult GetArrowDist(out float angle, out Vector3 pos, float dt)
	{
		angle = m_aimingAngle;
		pos = Vector3.zero;

		TouchResult result = GetPlayerSingleTouch(out pos);
		// Returning here leaves the aim unsnapped and keeps the smoothing state across blocked
		// frames.
		if(m_arrowStatus == ArrowStatus.Blocked)
		{
			return TouchResult.None;
		}
		if(result != TouchResult.None)
		{
			// Smooth mobile pos
			if(m_hasSmoothTouchPos == true)
			{
				// The rate passed to InterpolVector3 falls from 100 at the arrow origin to 10 at
				// 20 units or more; a touch 10 units away gives 55.
				pos = g_Misc.InterpolVector3(m_smoothTouchPos, pos, Mathf.Lerp(100.0f, 10.0f, Mathf.Min(1.0f, Vector3.Distance(ControlPlayer.m_arrowOrigin, pos) / 20.0f)), dt, 0.001f);
			}
			switch(m_controlScheme)
			{
			// Relative aiming: the angle turns by the angle between the directions to the current
			// and last touch, positive when moving left. Clamping the dot keeps Acos defined and
			// caps each step at 90 degrees.
			case ControlScheme.TwoSteps:
				
				Vector3 a = Vector3.Normalize(pos - ControlPlayer.m_arrowOrigin);
				Vector3 b = Vector3.Normalize(m_lastTouchPos - ControlPlayer.m_arrowOrigin);
				float c = Mathf.Clamp(Vector3.Dot(a, b), 0.0f, 1.0f); 
				angle += Mathf.Acos(c) * Mathf.Rad2Deg * ((pos.x < m_lastTouchPos.x) ? 1.0f : -1.0f); // See which way we rotate
				angle = Mathf.Clamp(angle, 20.0f, 160.0f);
				break;

			// Absolute aiming: below 10 or above 170 degrees returns Cancel before the smoothing
			// position is stored; 10 to 20 becomes 20, and 160 to 170 becomes 160.
			case ControlScheme.SingleStep:
				angle = GetArrowAngleDeg(Vector3.Normalize(pos - ControlPlayer.m_arrowOrigin));

				if(angle < 20.0f)
				{
					if(angle < 10.0f)
					{
						return TouchResult.Cancel;
					}
					else
					{
						angle = 20.0f;
					}
				}
				else if(angle > 160.0f)
				{
					if(angle > 170.0f)
					{
						return TouchResult.Cancel;
					}
					else
					{
						angle = 160.0f;
					}
				}
				break;
			}

			m_hasSmoothTouchPos = true;
			m_smoothTouchPos = pos;
		}
		else
		{
			// With no touch, smoothing is dropped, so the next touch starts from its raw position.
			m_hasSmoothTouchPos = false;
		}
		angle = SnapPlayerAngle(angle);
		return result;
	}

	// ********************
	// DECK QUERIES
	// ********************
	public override Deck GetPlayerDeck()
	{
		return PlayerProfile.gameData.deck;
	}	

	protected override bool AllowAiming()
	{
		switch(m_controlScheme)
		{
		case ControlScheme.TwoSteps:
			return base.AllowAiming();
			
		case ControlScheme.SingleStep:
			// Single-step aiming is allowed only while in Aiming status.
			return base.AllowAiming() && m_arrowStatus == ArrowStatus.Aiming;
		}
		return false;
	}

	// ********************
	// ARROW SETTINGS
	// ********************

	protected override void Update()
	{
		float dt = Time.deltaTime;

		Vector3 pos = Vector3.zero;
		float oldAngle = m_aimingAngle;
		float newAngle = m_aimingAngle;
		TouchResult touch = GetArrowDist(out newAngle, out pos, dt);

		if(m_arrowStatus != ArrowStatus.Blocked)
		{
			switch(m_controlScheme)
			{
			// A touch that starts on the HUD keeps m_didTouchHUD true until every finger lifts, so
			// dragging from a button into the game cannot start aiming.
			case ControlScheme.TwoSteps:
				if(m_didTouchHUD == false)
				{
					if(touch != TouchResult.None)
					{
						m_didTouchHUD = touch == TouchResult.HUD;
					}
				}
				else
				{
					m_didTouchHUD = touch != TouchResult.None;
				}
				break;
				
			case ControlScheme.SingleStep:
				m_didTouchHUD = touch == TouchResult.HUD;
				break;
			}
		}
		switch(m_arrowStatus)
		{
		case ArrowStatus.Resting:
			// m_aimTimer is reset only in StartTurn, so this wait applies once per turn.
			m_aimTimer += dt;
			if(m_aimTimer >= m_aimWaitTime)
			{
				if(m_currPowerAction == null)
				{
					if(ControlBoard.IsBoardResolved(KeepPlaying()) && m_didTouchHUD == false && touch == TouchResult.InGame)
					{
						// User wants to play the arrow! Detect when he sends his touch away.
						m_firstTouchPos = pos;
						m_lastTouchPos = pos;
						m_touchTimer = 0.0f;
						m_dontShoot = false;
						// Writes the touch angle into m_aimingAngle; in the two-step scheme the
						// last touch equals this one, so the previous aim is kept.
						GetArrowDist(out m_aimingAngle, out pos, 0.0f);
						EnterArrowStatus(ArrowStatus.Aiming);
					}
				}
				else if(m_currPowerAction.CheckInput(this))
				{
					// Input is complete. Online, the action is sent first; if the turn timeout is
					// at or below waitActionAckSeconds the player waits for the acknowledgement,
					// otherwise it is applied at once and the player is blocked.
					string actionCode = m_currPowerAction.GetCode();
					g_Misc.HapticFeedback(HapticFeedbackType.Strong);
					if(ManagerGame.instance.m_gameMode == GameMode.OnlineMultiplayer)
					{
						ManagerNetwork.instance.SendPlayerAction(actionCode, m_currPowerAction.GetMessage());
						if(ManagerGame.instance.m_turnTimeout <= PlayerProfile.gameData.gameVars.waitActionAckSeconds)
						{
							EnterArrowStatus(ArrowStatus.WaitShootAck);
						}
						else
						{
							ControlTarget.ForceUpdateAll();
							DoPlayerAction(actionCode, m_currPowerAction.GetMessage());
							EnterArrowStatus(ArrowStatus.Blocked);
						}
					}
					else
					{
						DoPlayerAction(actionCode, m_currPowerAction.GetMessage());
					}					
				}
			}
			break;
		case ArrowStatus.Aiming:
			switch(m_controlScheme)
			{
			case ControlScheme.TwoSteps:

				// Only a tap of 0.25 s or less that moved at most 1 unit shoots. A hold or drag
				// only adjusted the aim, so its release cancels, and the next tap fires at that
				// angle.
				if(touch == TouchResult.None)
				{
					m_touchTimer = 0.0f;
					if(m_dontShoot == true)
					{
						EnterArrowStatus(ArrowStatus.Cancelled);
					}
					else if(ManagerGame.instance.m_gameMode == GameMode.OnlineMultiplayer)
					{
						ManagerNetwork.instance.SendPlayerAction("0", m_aimingAngle.ToString());
						if(ManagerGame.instance.m_turnTimeout <= PlayerProfile.gameData.gameVars.waitActionAckSeconds)
						{
							EnterArrowStatus(ArrowStatus.WaitShootAck);
						}
						else
						{
							ControlTarget.ForceUpdateAll();
							DoPlayerAction("0", m_aimingAngle.ToString());
						}
					}
					else
					{
						// In the tutorial's Aim step the release is ignored, and the status stays
						// Aiming.
						if(ManagerTutorial.instance.GetCurInGameStep() != TutorialInGameStep.Aim)
						{
							DoPlayerAction("0", m_aimingAngle.ToString());
						}
					}
				}
				else
				{
					// Check if we are long touching
					m_touchTimer += dt;
					// Wait shooting.
					if(m_touchTimer > 0.25f)
					{
						m_dontShoot = true;
					}

					// Check if the player is just dragging to cancel shooting
					if(Vector3.Distance(m_firstTouchPos, pos) > 1f)
					{
						m_dontShoot = true;
					}

					// The aim follows the finger only once a hold or drag has switched to
					// adjusting, and only for in-game touches.
					if(m_dontShoot == true && touch == TouchResult.InGame)
					{
						m_aimingAngle = newAngle;
					}
				}
				
				// This is needed for not moving the arrow while on the hud dude
				if(touch == TouchResult.InGame)
				{
					m_lastTouchPos = pos;
				}
				break;
				
			case ControlScheme.SingleStep:

				// Shoots with the history average, leaving out the angles from the last 4 physics
				// steps before the finger lifted.
				if(m_didTouchHUD == false && touch == TouchResult.None) 
				{
					m_aimingAngle = GetAimingHistSampled();
					if(ManagerGame.instance.m_gameMode == GameMode.OnlineMultiplayer)
					{
						ManagerNetwork.instance.SendPlayerAction("0", m_aimingAngle.ToString());
						if(ManagerGame.instance.m_turnTimeout <= PlayerProfile.gameData.gameVars.waitActionAckSeconds)
						{
							EnterArrowStatus(ArrowStatus.WaitShootAck);
						}
						else
						{
							ControlTarget.ForceUpdateAll();
							DoPlayerAction("0", m_aimingAngle.ToString());
						}
					}
					else
					{
						DoPlayerAction("0", m_aimingAngle.ToString());
					}
				}
				else if(m_didTouchHUD == false && touch == TouchResult.InGame)
				{
					m_aimingAngle = newAngle;
					m_lastTouchPos = pos;
				}
				else if(touch == TouchResult.Cancel)
				{
					// The finger went below 10 or above 170 degrees.
					EnterArrowStatus(ArrowStatus.Cancelled);
				}
				break;
			}

			// Compares the computed angle with the aim at frame start, so feedback also fires when
			// a two-step touch moves before it adjusts.
			if(oldAngle != newAngle)
			{
				ManagerSounds.Play("Arrow move");
				g_Misc.HapticFeedback(HapticFeedbackType.Tiny);
			}
			break;

		case ArrowStatus.Cancelled:
			// Cancelled lasts one frame.
			EnterArrowStatus(ArrowStatus.Resting);
			break;
		}
		
		base.Update();
	}
	
	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		
		if(m_arrowStatus == ArrowStatus.Aiming)
		{						
			// Sampled at the fixed timestep, so the history spans 8 physics steps whatever the
			// frame rate.
			AddToAimingHist(m_aimingAngle);
		}
	}

	public override void EnterArrowStatus(ArrowStatus newStatus)
	{
		// On human player, we need to give time && blocked when we get ack
		if(newStatus == ArrowStatus.WaitShootAck)
		{
			ManagerUIMain.instance.HideCardSelector(false);
		}
		// The switch below acts on m_arrowStatus as the base call left it.
		base.EnterArrowStatus(newStatus);
		switch(m_arrowStatus)
		{
		case ArrowStatus.Aiming:
			// A fresh aim returns the live angle for its first 4 physics steps.
			ResetAimingHist();
			break;
		case ArrowStatus.Resting:
			// Returning to Resting with stars earned shows a dialog whose close advances to
			// RedBlock and unblocks the UI.
			if(ManagerTutorial.instance.IsTutorialOn() && ManagerTutorial.instance.GetCurInGameStep() == TutorialInGameStep.Stars
				&& m_score.GetEarnedStarsCount() > 0)
			{
				ManagerUIMain.instance.ShowDialogGeneric(DialogType.Information, string.Empty, Localization.Get("Tutorial_Wisey_Match1_003") + "\n\n\n\n\n\n", delegate(bool op) 
				{ 
					ManagerTutorial.instance.SetCurrLocalizationNum(4);
					ManagerUIMain.instance.m_screenTutorialHighlight.SetVisible(false, false, false);
					ManagerTutorial.instance.SetWiseyBoxPosition(BoxPosition.InGame, WiseyState.Information);
					ManagerGame.instance.SetUIBlock(false);
					ManagerTutorial.instance.SetTutorialInGameStep(TutorialInGameStep.RedBlock);
				} , false);
				if(ManagerUIMain.instance.m_screenTutorialHighlight.isActiveAndEnabled == false)
				{
					ManagerGame.instance.SetUIBlock(true);
					ManagerUIMain.instance.m_screenTutorialHighlight.SetVisible(true, false, true);
				}
			}
			break;
		case ArrowStatus.Shooting:
			g_Misc.HapticFeedback(HapticFeedbackType.Strong);
			break;
		case ArrowStatus.Blocked:
			// In the two-step scheme, a finger held through the block must lift before a new aim
			// can start.
			m_didTouchHUD = true;
			break;
		}
	}

	protected override void LeaveArrowStatus(ArrowStatus nextStatus)
	{
		base.LeaveArrowStatus(m_arrowStatus);
		switch(m_arrowStatus)
		{
		case ArrowStatus.Aiming:
			if(ManagerTutorial.instance.IsTutorialOn() && ManagerTutorial.instance.GetCurInGameStep() == TutorialInGameStep.Aim)
			{
				ManagerTutorial.instance.SetTutorialInGameStep(TutorialInGameStep.Shoot);
			}
			break;
		case ArrowStatus.Shooting:
			if(ManagerTutorial.instance.IsTutorialOn())
			{
				switch(ManagerTutorial.instance.GetCurInGameStep())
				{
				case TutorialInGameStep.Shoot:
					ManagerTutorial.instance.SetWiseyBoxPosition(BoxPosition.None, WiseyState.Information);
					break;
				case TutorialInGameStep.Stars:
					if(m_score.GetEarnedStarsCount() > 0)
					{
						// Shown only when the opponent's visual score in this player's combo
						// colour is 0 or less.
						if(m_opponentPlayer.m_score.GetVisualScore()[(int)m_score.GetComboColor().Value] <= 0)
						{
							ManagerTutorial.instance.SetWiseyBoxPosition(BoxPosition.InGame, WiseyState.Information);
						}
					}
					break;
				case TutorialInGameStep.RedBlock:
					ManagerTutorial.instance.SetWiseyBoxPosition(BoxPosition.None, WiseyState.Information);
					break;
				case TutorialInGameStep.PointsEstimate:
					ManagerTutorial.instance.SetWiseyBoxPosition(BoxPosition.None, WiseyState.Information);
					break;
				case TutorialInGameStep.Combo:
					ManagerTutorial.instance.SetTutorialInGameStep(TutorialInGameStep.Heal);
					break;
				case TutorialInGameStep.Heal:
					// Advances only once the computer's forbidden items are null.
					if(ManagerGame.instance.m_playerComputer.m_ai.m_forbiddenItems == null)
					{
						ManagerTutorial.instance.SetTutorialInGameStep(TutorialInGameStep.EmptyBarHeal);
					}
					break;
				case TutorialInGameStep.EmptyBarHeal:
					if(ManagerGame.instance.m_playerComputer.m_ai.m_obligatoryItems == null && ManagerGame.instance.m_playerComputer.m_ai.m_obligatoryColors == null)
					{
						ManagerTutorial.instance.SetTutorialInGameStep(TutorialInGameStep.Null);
					}
					break;
				case TutorialInGameStep.Bomb:
					// Once no board preparation is pending, the computer is limited to BurnChain,
					// the items become Health and Bomb, and the tutorial moves to FirePower.
					if(ManagerTutorial.instance.m_needPrepareBoard == false)
					{
						ManagerGame.instance.m_playerComputer.m_ai.m_availablePowers = new PowerType[]{PowerType.BurnChain};
						ControlTarget.SetItems(new Item[]{ Item.Health, Item.Bomb });
						ControlTarget.TurnOffItemGlow();
						ManagerTutorial.instance.SetTutorialInGameStep(TutorialInGameStep.FirePower);
					}
					break;
				case TutorialInGameStep.FirePower:
					// This and the later power steps end once the tutorial box is showing;
					// RainbowFeather moves on to IcePower instead of Null.
					if(ManagerUIMain.instance.m_screenTutorialBox.m_tutorial.m_position != BoxPosition.None)
					{
						ManagerTutorial.instance.SetTutorialInGameStep(TutorialInGameStep.Null);
					}
					break;
				case TutorialInGameStep.IcePower:
					if(ManagerUIMain.instance.m_screenTutorialBox.m_tutorial.m_position != BoxPosition.None)
					{
						ManagerTutorial.instance.SetTutorialInGameStep(TutorialInGameStep.Null);
					}
					break;
				case TutorialInGameStep.RainbowFeather:
					if(ManagerUIMain.instance.m_screenTutorialBox.m_tutorial.m_position != BoxPosition.None)
					{
						ManagerTutorial.instance.SetTutorialInGameStep(TutorialInGameStep.IcePower);
					}
					break;
				case TutorialInGameStep.MagicPower:
					if(ManagerUIMain.instance.m_screenTutorialBox.m_tutorial.m_position != BoxPosition.None)
					{
						ManagerTutorial.instance.SetTutorialInGameStep(TutorialInGameStep.Null);
					}
					break;
				default:
					break;
				}
			}
			break;
		case ArrowStatus.Blocked:
			break;
		}
	}
}
