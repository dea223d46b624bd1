/*
 * Runs the end-of-match sequence as a state machine. SetupEndOfGame checks the results, sets the
 * title and sound, and prepares per-colour star counters and per-seed reward counters. Update then
 * moves through ShowBoAndKikki (character animation), ShowStars (star energy counts down into the
 * player's XP), ShowSeeds (seed rewards count down into the pocket) and TapToExit. The star pods
 * receive CountRewards as a callback, and each call arms the matching counter and the state timer.
 * The counters write into PlayerProfile every frame, so the profile values climb from the old
 * totals to the new ones.
 */
using UnityEngine;

public class ScreenEndGame : ScreenBase {
	// end-match states
	private enum EndGameState
	{
		Null = 0,
		ShowBoAndKikki,
		ShowStars,
		ShowSeeds,
		TapToExit
	}

	private EndGameState m_state;
	/// <summary>
	/// A value of -1 means the timer is unarmed. ShowStars and ShowSeeds count it down only while
	/// it is 0 or more, and it dropping below 0 triggers the next state.
	/// </summary>
	private float m_stateTimer = -1;

	/// <summary>
	/// Rates passed to g_Misc.InterpolPoints. All three star colours use m_xpCounterSpeed, and all
	/// three seed types use m_seedsCounterSpeed.
	/// </summary>
	private float m_xpCounterSpeed = 6;
	private float m_seedsCounterSpeed = 8;
	
	[Header("ScreenEndGame:", order=2)] 
	public UILabel m_titleLabel;
	public UILabel m_continueLabel;
	public UILabel m_xpLabel;
	public ControlArcherBoAndKikki m_character;
	public UIStarPod[] m_stars;	
	public UIPlayerPortrait m_playerPortrait;
	
	private EndOfMatchResults m_matchResults;
	/// <summary>
	/// Amount of XP still to be added. The profile shows m_xpTotal minus this amount.
	/// </summary>
	private float m_xpValue;
	private int m_xpTotal;

	/// <summary>
	/// Seed rewards still to be added. Fire, ice and magic map to pocket seeds 0, 1 and 2 and are
	/// shown on the Yellow, Blue and Red pods.
	/// </summary>
	private float m_fireValue;
	private int m_fireTotal;	
	private float m_iceValue;
	private int m_iceTotal;
	private float m_magicValue;
	private int m_magicTotal;
	
	private bool m_playCharAnim = true;
	
	/// <summary>
	/// Each colour's value starts at the opponent's max energy for that colour if the colour was
	/// earned, otherwise at 0, and counts down to 0. m_countFire gates Yellow, m_countIce gates
	/// Blue and m_countMagic gates Red.
	/// </summary>
	private float m_yellowValue;
	private int m_yellowTotal;
	private bool m_earnedYellow;
	private bool m_countFire = false;
	
	private float m_blueValue;
	private int m_blueTotal;
	private bool m_earnedBlue;
	private bool m_countIce = false;
	
	private float m_redValue;
	private int m_redTotal;
	private bool m_earnedRed;
	private bool m_countMagic = false;

	void Start() {
		m_uiBlockerWidget.onButtonClick += ButtonCloseClick;
		// Pod i is set up as the pod for colour (GameColor)i, so the array order must match the
		// enum.
		for (int i = 0; i < m_stars.Length; ++i) {
			m_stars[i].SetupStarPod((GameColor)i, CountRewards);
		}
	}

	public bool SetupEndOfGame(EndOfMatchResults results) {
		if(results == null) {
			ManagerGame.instance.LeaveMatch(true,false,false);
			Console.LogError("END OF MATCH RESULTS ARE NULL!");
			return false;
		}
		
		// If the player left the match, the result is treated as a loss with no stars instead of
		// failing.
		if(results.m_earnedStarColors == null) { 
			if(ManagerGame.instance.m_playerLeaveMatch) {
				results.m_earnedStarColors = new GameColor[0];
				results.m_isDraw = false;
				results.m_isWinner = false;
			}
			else {
				ManagerGame.instance.LeaveMatch(true,false);
				Console.LogError("END OF MATCH RESULTS EARNED STARS ARE NULL!");
				return false;
			}
		}

		if(results != null && results.m_earnedStarColors != null)
		{
			ManagerNetwork.m_refreshPlayerRankings = true;
			m_matchResults = results;	
		
			for (int i = 0; i < m_stars.Length; ++i) {
				m_stars[i].ResetStarPod();
			}

			if(m_matchResults.m_isDraw)
			{
				ManagerSounds.Play("Result draw", 0.5f,1,0, 1, -1);
				m_titleLabel.text = Localization.Get("GameOver_Draw");
			}
			else if(m_matchResults.m_isWinner)
			{
				ManagerSounds.Play("Result victory", 0.5f,1,0, 1, -1);
				ManagerUIMain.instance.ToggleConfetiParticle(true);
				m_titleLabel.text = m_matchResults.m_opponentHasQuit ? Localization.Get("GameOver_OpponentGaveUp") : Localization.Get("GameOver_Victory");
			}
			else
			{
				ManagerSounds.Play("Result lose", 0.5f,1,0, 1, -1);
				m_titleLabel.text = Localization.Get("GameOver_Defeat");
			}

			// Each target total is the current pocket amount plus the reward, and the value is the
			// part still to be shown.
			m_fireTotal = PlayerProfile.gameData.pocket.seeds[0] + m_matchResults.m_rewards.fire;
			m_fireValue = m_matchResults.m_rewards.fire;
			
			m_iceTotal = PlayerProfile.gameData.pocket.seeds[1] + m_matchResults.m_rewards.ice;
			m_iceValue = m_matchResults.m_rewards.ice;
			
			m_magicTotal = PlayerProfile.gameData.pocket.seeds[2] + m_matchResults.m_rewards.magic;
			m_magicValue = m_matchResults.m_rewards.magic;

			m_earnedYellow = false;
			m_earnedBlue = false;
			m_earnedRed = false;
			// Every earned colour that is neither Yellow nor Red counts as Blue.
			for (int i = 0; i < m_matchResults.m_earnedStarColors.Length; ++i) {
				if(m_matchResults.m_earnedStarColors[i] == GameColor.Yellow) 
				{ m_earnedYellow = true; }
				else if(m_matchResults.m_earnedStarColors[i] == GameColor.Red) 
				{ m_earnedRed = true; }
				else { m_earnedBlue = true; }
			}
		
			m_yellowTotal = m_matchResults.m_opponentMaxEnergy[(int)GameColor.Yellow];
			if(m_earnedYellow) { m_yellowValue = m_yellowTotal; }
			else { m_yellowValue = 0; }
			
			m_blueTotal = m_matchResults.m_opponentMaxEnergy[(int)GameColor.Blue];
			if(m_earnedBlue) { m_blueValue = m_blueTotal; }
			else { m_blueValue = 0; }
			
			m_redTotal = m_matchResults.m_opponentMaxEnergy[(int)GameColor.Red];
			if(m_earnedRed) { m_redValue = m_redTotal; }
			else { m_redValue = 0; }
			
			// The XP target is current XP plus earned XP. The profile value is then recomputed
			// from this total each frame.
			m_xpTotal = PlayerProfile.gameData.info.xp + m_matchResults.m_earnedXP;
			m_xpValue = m_matchResults.m_earnedXP;
			
			NGUITools.SetActive(m_xpLabel.gameObject, false);
			NGUITools.SetActive(m_continueLabel.gameObject, false);
			
			// start 1st state - char anim
			m_playCharAnim = true;
			// ShowBoAndKikki is the first state, and m_playCharAnim lets Update start the
			// animation once.
			EnterEndGameState(EndGameState.ShowBoAndKikki);	
		}

		return true;
	}

	void Update() {
		float deltaTime = Time.deltaTime;
		switch(m_state)
		{
			#region ShowBoAndKikki state
			case EndGameState.ShowBoAndKikki:
			// Nothing advances until the character has an animator.
			if(m_character.m_anim != null)
			{
				// play anim after 1 frame (random bug involving animations on 1st frame)
				if((m_playCharAnim) && (m_character.m_anim.isActiveAndEnabled))
				{
					m_playCharAnim = false;
					m_character.EndOfMatchAnim(m_matchResults.m_result);
				}		
				
				// The sequence moves to the stars once the end-of-match animation time reaches
				// 0.6.
				if(m_character.GetEndOfMatchCurTime() >= 0.6f)
				{
					EnterEndGameState(EndGameState.ShowStars);
				}
			}
			break;
			#endregion
			
			#region ShowStars state
			case EndGameState.ShowStars:
			if(m_countFire)
			{
				// The plume sound plays only on the frame when the value still equals its full
				// total, that is, when the count starts.
				if((int)m_yellowValue == m_yellowTotal)
				{
					ManagerSounds.Play("XP plume",0f,1,0, 1, -1);
				}
				m_yellowValue = g_Misc.InterpolPoints(m_yellowValue, 0, m_xpCounterSpeed, deltaTime);
				m_stars[(int)GameColor.Yellow].m_rewardCount = (int)m_yellowValue;
				if((int)m_yellowValue <= 0)
				{
					m_countFire = false;
				}
			}
			
			// Colours count one at a time: Yellow first, then Red, then Blue, each waiting until
			// the earlier ones have finished.
			if(m_countMagic && (false == m_countFire))
			{
				if((int)m_redValue == m_redTotal)
				{
					ManagerSounds.Play("XP plume",0f,1,0, 1, -1);
				}
				m_redValue = g_Misc.InterpolPoints(m_redValue, 0, m_xpCounterSpeed, deltaTime);
				m_stars[(int)GameColor.Red].m_rewardCount = (int)m_redValue;
				if((int)m_redValue <= 0)
				{
					m_countMagic = false;
				}
			}
			
			if(m_countIce && (false == m_countFire) && (false == m_countMagic))
			{
				if((int)m_blueValue == m_blueTotal)
				{
					ManagerSounds.Play("XP plume",0f,1,0, 1, -1);
				}
				m_blueValue = g_Misc.InterpolPoints(m_blueValue, 0, m_xpCounterSpeed, deltaTime);
				m_stars[(int)GameColor.Blue].m_rewardCount = (int)m_blueValue;
				if((int)m_blueValue <= 0)
				{
					m_countIce = false;
				}
			}

			// Sums the truncated remaining star values and sets profile XP to the total minus that
			// sum, floored at 0. For example, a total of 120 with 30 remaining shows 90.
			m_xpValue = (int)m_yellowValue + (int)m_blueValue + (int)m_redValue;
			PlayerProfile.gameData.info.xp = Mathf.Max(0, m_xpTotal - (int)m_xpValue);

			// Once every counter has stopped, the armed timer runs down and then the seeds are
			// shown. With no stars earned, the timer was already set to 0.5 on entry.
			if((false == m_countFire) && 
			   (false == m_countIce) && 
			   (false == m_countMagic) && 
			   (m_stateTimer >= 0))
			{
				m_stateTimer -= deltaTime;
				if(m_stateTimer < 0)
				{
					EnterEndGameState(EndGameState.ShowSeeds);
				}
			}
			break;
			#endregion
			
			#region ShowSeeds state
			case EndGameState.ShowSeeds:
			// Seeds count one type at a time in the order fire, magic, ice. The matching pod shows
			// a plume with the amount still remaining.
			if((int)m_fireValue > 0)
			{
				m_stars[(int)GameColor.Yellow].PlayPlume((int)m_fireValue);
				m_fireValue = g_Misc.InterpolPoints(m_fireValue, 0, m_seedsCounterSpeed, deltaTime);
				// For example, a total of 50 with 12.7 remaining writes 50 - 12 = 38.
				PlayerProfile.gameData.pocket.seeds[0] = m_fireTotal - (int)m_fireValue;
			}
			else if((int)m_magicValue > 0)
			{
				m_stars[(int)GameColor.Red].PlayPlume((int)m_magicValue);
				m_magicValue = g_Misc.InterpolPoints(m_magicValue, 0, m_seedsCounterSpeed, deltaTime);
				PlayerProfile.gameData.pocket.seeds[2] = m_magicTotal - (int)m_magicValue;
			}
			else if((int)m_iceValue > 0)
			{
				m_stars[(int)GameColor.Blue].PlayPlume((int)m_iceValue);
				m_iceValue = g_Misc.InterpolPoints(m_iceValue, 0, m_seedsCounterSpeed, deltaTime);
				PlayerProfile.gameData.pocket.seeds[1] = m_iceTotal - (int)m_iceValue;
			}
			// After all seed counters reach 0, the 0.5 s armed on entry runs down before
			// TapToExit.
			if(((int)m_fireValue <= 0) && 
			   ((int)m_magicValue <= 0) && 
			   ((int)m_iceValue <= 0) && 
			   (m_stateTimer >= 0))
			{
				m_stateTimer -= deltaTime;
				if(m_stateTimer < 0)
				{
					EnterEndGameState(EndGameState.TapToExit);
				}
			}
			break;
			#endregion
		}
	}
	
	private void EnterEndGameState(EndGameState newState)
	{
		m_state = newState;		
		switch(m_state)
		{
			#region ShowBoAndKikki state
			case EndGameState.ShowBoAndKikki:
			break;
			#endregion

			#region ShowStars state
			case EndGameState.ShowStars:
			// Earned pods spawn in the order Yellow, Red, Blue, with delays of 0, 0.2 and 0.4 s.
			// For example, if only Red and Blue are earned, Red spawns at 0 and Blue at 0.2.
			if(m_matchResults.m_earnedStarColors != null) {
				if(m_matchResults.m_earnedStarColors.Length > 0) {
					float sections = 0;
					float sectionTimeDivisor = 0.2f;
														
					if(m_earnedYellow)
					{ 
						m_stars[(int)GameColor.Yellow].Spawn(m_matchResults.m_opponentMaxEnergy[(int)GameColor.Yellow],  sections * sectionTimeDivisor);
						sections++;
					}
					
					if(m_earnedRed)
					{
						m_stars[(int)GameColor.Red].Spawn(m_matchResults.m_opponentMaxEnergy[(int)GameColor.Red],  sections * sectionTimeDivisor);
						sections++;
					}
					
					if(m_earnedBlue)
					{
						m_stars[(int)GameColor.Blue].Spawn(m_matchResults.m_opponentMaxEnergy[(int)GameColor.Blue],  sections * sectionTimeDivisor);
						sections++;
					}	

				} else {
					// With no stars earned, no pod calls CountRewards, so the timer is armed here
					// for a 0.5 s pause.
					m_stateTimer = 0.5f;
				}
			}
			else { Console.LogError("EARNED STAR COLORS IS NULL!"); }
			break;
			#endregion

			#region ShowSeeds state
			case EndGameState.ShowSeeds:
			// Sets XP to the final total however far the star counters ran, restarts the seed
			// counters from the full rewards, and re-arms the timer for the pause after seeding.
			PlayerProfile.gameData.info.xp = m_xpTotal;
			m_fireValue = m_matchResults.m_rewards.fire;			
			m_iceValue = m_matchResults.m_rewards.ice;			
			m_magicValue = m_matchResults.m_rewards.magic;
			m_stateTimer = 0.5f;			
			break;
			#endregion

			#region TapToExit state
			case EndGameState.TapToExit:
			NGUITools.SetActive(m_continueLabel.gameObject, true);
			break;
			#endregion
		}
	}
	
	/// <summary>
	/// Arms the counter for the pod's colour. The timer starts only if it is unarmed, so later
	/// callbacks don't extend it. For example, 3 earned stars give 0.6 s.
	/// </summary>
	private void CountRewards(GameColor color)
	{
		switch (color)
		{
			case GameColor.Yellow:
			m_countFire = true;
			break;
		case GameColor.Blue:
			m_countIce = true;
			break;
		case GameColor.Red:
			m_countMagic = true;
			break;
		}
		
		if(m_stateTimer < 0)
		{
			// This runs only while the timer is unarmed, so it holds for the first callback; later
			// callbacks find it already armed.
			m_stateTimer = m_matchResults.m_earnedStarColors.Length * 0.2f;
		}
	}
	
	public override void ButtonCloseClick() {		
		if(m_state == EndGameState.TapToExit)
		{
			ManagerUIMain.instance.ToggleConfetiParticle(false);
			// Moving to Null makes further clicks do nothing.
			EnterEndGameState(EndGameState.Null);
			
			// During the tutorial, except on the Cup, Ranked and PVP steps, a loss at or before
			// Menu5 sends the tutorial back a step and any other result advances it. Outside those
			// cases the game-over screen opens.
			if(ManagerTutorial.instance.IsTutorialOn() && ManagerTutorial.instance.GetCurStep() != TutorialStep.Cup && ManagerTutorial.instance.GetCurStep() != TutorialStep.Ranked && ManagerTutorial.instance.GetCurStep() != TutorialStep.PVP)
			{
				if(m_matchResults.m_isWinner == false && ManagerTutorial.instance.GetCurStepIndex() <= (int)TutorialStep.Menu5)
				{
					ManagerTutorial.instance.UpdatePreviousTutorialStep();
				}
				else
				{
					ManagerTutorial.instance.UpdateNextTutorialStep(false);
				}
			}
			else {				
				ManagerUIMain.instance.SetupGameOver();
			}
		}
	}
}
