using UnityEngine;

/// <summary>
/// Like most of these rigs, the .Play function plays an animation at a specific normalized time, but doesn't perform the crossfade used
/// by .SetTrigger, .SetInt, so this is why we don't use CrossFade functions here
/// </summary>
public class ControlArcherBoAndKikki : ControlArcher
{
	// cache the indices based off the mecanim file
	private int m_animLayerBaseIndex;
	/// <summary>
	/// Layer indices are looked up by name in Start; they depend on the layer names in the animator
	/// controller.
	/// </summary>
	private int m_animLayerAimIndex;
	private int m_animLayerBreatheIndex;
	private int m_animLayerHandsIndex;

	// store the hashes for the states/triggers/ints, much more efficient for comparison
	private int m_animStateIdle = Animator.StringToHash("BaseLayer.Idle");
	private int m_animStateBadAfterShoot = Animator.StringToHash("BaseLayer.InMatch.AfterShootBad");
	private int m_animEnterMatchHash = Animator.StringToHash("EnterMatch");
	private int m_animLeaveMatchHash = Animator.StringToHash("LeaveMatch");
	private int m_animAfterShootHash = Animator.StringToHash("AfterShoot");
	private int m_animShootTriggerHash = Animator.StringToHash("Shoot");
	private int m_animEndOfMatchHash = Animator.StringToHash("EndOfMatchAnim");
	private int m_animEnterMenuHash = Animator.StringToHash("EnterMenu");
	private int m_animMenuIdleHash = Animator.StringToHash("MenuIdleAnim");
	private int m_animLeaveMenuHash = Animator.StringToHash("LeaveMenu");
	private int m_triggerSelectCardHash = Animator.StringToHash("SelectCard");
	private int m_intSelectCardIdleHash = Animator.StringToHash("CardSelectIdle"); 
	private int m_triggerLeaveSelectCardHash = Animator.StringToHash("LeaveCardSelection");
	private int m_triggerFocusCardHash = Animator.StringToHash("FocusCard");
	private int m_triggerUnfocusCardHash = Animator.StringToHash("UnfocusCard");
	private int m_triggerUsePowerHash = Animator.StringToHash("UsePower");
	private int m_triggerPowerEndHash = Animator.StringToHash("PowerEnd");
	private int m_triggerDrawCardUI = Animator.StringToHash("DrawCardUI");
	private int m_triggerPutAwayCardUI = Animator.StringToHash("PutCardAwayUI");
	private int m_triggerInGameIdle = Animator.StringToHash("InGameIdle"); 
	private int m_animStatePutAwayHash = Animator.StringToHash("BaseLayer.InMatch.CardSelection.PutAway");
	private int m_animStateStartPowerHash = Animator.StringToHash("BaseLayer.InMatch.CardSelection.UsePowerStart");
	private int m_animStateEndPowerHash = Animator.StringToHash("BaseLayer.InMatch.CardSelection.UsePowerEnd");
	private int m_animStateUsePowerCPU = Animator.StringToHash("BaseLayer.InMatch.CardSelection.CpuDraw");
	private int m_animStateEnterScreenHash = Animator.StringToHash("BaseLayer.InMatch.EnterScreen");
	private int m_animStateAimHash = Animator.StringToHash("AimLayer.Aim");
	private int m_animStateMenuLeaveHash = Animator.StringToHash("BaseLayer.MainMenuAnimation.LeaveScreen");
	/// <summary>
	/// Compared against fullPathHash in IsPlayingVersusAnimation, so it must keep the full
	/// "BaseLayer." path.
	/// </summary>
	private int m_animStateVSScreenPoseHash = Animator.StringToHash("BaseLayer.VSScreenPose");
	
	// breathing is a sine curve focused around 0, values around -3 to -2 will seem like they aren't moving, 
	// values around -1, 1 it visibly rises to visibly falls
	public AnimationCurve m_breathCurve;
	/// <summary>
	/// Length of one breath cycle in seconds; Start forces values of zero or less to 1 because
	/// Update divides by it.
	/// </summary>
	public float m_breathDuration;

	// state machine for the animation layers
	private enum LayerState
	{
		/// <summary>
		/// Null is the reset value of m_transitionNextLayerState once a transition completes.
		/// </summary>
		Null = 0,
		Idle,
		Aim,
		Transition
	}
	private LayerState m_currLayerState;
	private LayerState m_transitionNextLayerState;
	
	/// <summary>
	/// Seconds elapsed in the current transition after its delay has run out.
	/// </summary>
	private float m_layerTransitionAmount;
	/// <summary>
	/// Transition length in seconds, kept at 0.01 or more so the division in Update never divides
	/// by zero.
	/// </summary>
	private float m_layerTransitionTime;
	private float m_layerTransitionCurr;
	private float m_layerTransitionStart;
	/// <summary>
	/// Seconds still to wait before the blend starts; counted down in Update.
	/// </summary>
	private float m_layerTransitionDelay;
	
	/// <summary>
	/// Gets the enter screen time.
	/// </summary>
	/// <returns>The enter screen time.</returns>
	public override float GetEnterScreenTime()
	{
		// Seconds the entry animation takes before the archer can be controlled.
		return 1.1f;
	}

	/// <summary>
	/// Gets the rest anim time.
	/// </summary>
	/// <returns>The rest anim time.</returns>
	public override float GetRestingAnimTime()
	{
		return 0.25f;
	}

	/// <summary>
	/// Determines if the animator is idle aiming or not
	/// </summary>
	/// <returns><c>true</c> if this instance is idle; otherwise, <c>false</c>.</returns>
	public override bool IsIdle() 
	{ 		
		// Checks layer 0 by full path; true only while the base layer is in the in-match Aim
		// state.
		return m_anim.GetCurrentAnimatorStateInfo(0).IsName("BaseLayer.InMatch.Aim");
	}
	
	/// <summary>
	/// Since there are some numeric values handling transitions in the mecanim animATORs, we want to make sure we reset transitions
	/// this is primarily used when entering and leaving the match screen
	/// </summary>
	private void ResetAllAnimTriggers()
	{
		// Triggers stay set until consumed, so a trigger left over from a previous match would
		// fire a transition on the next entry.
		m_anim.ResetTrigger(m_triggerLeaveSelectCardHash);
		m_anim.ResetTrigger(m_triggerFocusCardHash);
		m_anim.ResetTrigger(m_triggerUnfocusCardHash);
		m_anim.ResetTrigger(m_triggerUsePowerHash);
		m_anim.ResetTrigger(m_triggerPowerEndHash);
		m_anim.ResetTrigger(m_triggerDrawCardUI);
		m_anim.ResetTrigger(m_triggerPutAwayCardUI);
		m_anim.ResetTrigger(m_animEnterMatchHash);
	}

	/// <summary>
	/// Cache indices based off the specific character's mecanim state machine file
	/// </summary>
	public override void Start()
	{
		// speed up lookups
		base.Start();
		// Start runs base.Start first so m_anim is fetched before the layer lookups.
		m_animLayerBaseIndex = m_anim.GetLayerIndex("BaseLayer");
		m_animLayerAimIndex = m_anim.GetLayerIndex("AimLayer");
		m_animLayerBreatheIndex = m_anim.GetLayerIndex("BreatheLayer");
		m_animLayerHandsIndex = m_anim.GetLayerIndex("Hands");

		// sanity check for bounce value and division
		if(m_breathDuration <= 0.0f)
		{
			// Guards the modulo and division in Update against zero or negative durations.
			m_breathDuration = 1.0f;
		}
	}

	/// <summary>
	/// All of the archers are colored with a radient from light to dark, this allows us to choose one of the pre-set colors and update
	/// that on the material
	/// </summary>
	/// <param name="ac">Ac.</param>
	public override void SetArcherColor( ArcherColor ac )
	{
		base.SetArcherColor( ac );
		
		// Passing true includes inactive children, so hidden parts are recoloured too and look
		// right when shown.
		Renderer[] allChildren = GetComponentsInChildren<Renderer>(true);
		foreach (Renderer child in allChildren)
		{   
			// Renderer.materials returns per-renderer instances, so recolouring one archer does
			// not change others sharing the material.
			foreach(Material mat in child.materials)
			{
				// bo and kikki have two materials that should be colorable
				if(mat.name.ToLower().Contains("clothes a"))
				{
					// The ArcherColor value indexes the colour table directly, so its order must
					// match m_playerBoAndKikkiColors.
					mat.SetColor("_ColorDark", GameColors.instance.m_playerBoAndKikkiColors[(int)ac].m_clothesA_Dark );
					mat.SetColor("_ColorLight", GameColors.instance.m_playerBoAndKikkiColors[(int)ac].m_clothesA_Light );
				}
				else if(mat.name.ToLower().Contains("clothes b"))
				{
					mat.SetColor("_ColorDark", GameColors.instance.m_playerBoAndKikkiColors[(int)ac].m_clothesB_Dark );
					mat.SetColor("_ColorLight", GameColors.instance.m_playerBoAndKikkiColors[(int)ac].m_clothesB_Light );
				}
			}
		}
	}
	
	/// <summary>
	/// This is more of an intro screen animation, so we transition from the leave and lots of triggers to the icking aming screen 
	/// </summary>
	public override void EnterMatch( )
	{
		AnimatorStateInfo curLayerState = m_anim.GetCurrentAnimatorStateInfo(m_animLayerBaseIndex);

		// Clears the AfterShoot integer so a good or bad result from the previous shot cannot
		// route the new entry.
		m_anim.SetTrigger(m_animEnterMatchHash);
		m_anim.SetInteger(m_animAfterShootHash,0);
		m_archerArrowVisual.gameObject.SetActive(true);
		// Aim speed 0 freezes the aim clip, so only the normalized times passed to Play move the
		// arm.
		m_anim.SetFloat("AimAnimSpeed", 0.0f);

		m_anim.SetLayerWeight(m_animLayerBaseIndex, 1.0f);
		m_anim.SetLayerWeight(m_animLayerAimIndex, 0.0f);
		m_anim.SetLayerWeight(m_animLayerBreatheIndex, 0.0f);
		// Parks the aim layer at mid-draw (0.5, i.e. 90 degrees) while its weight is zero, so it
		// fades in from a neutral pose.
		m_anim.Play(m_animStateAimHash, m_animLayerAimIndex, 0.5f);

		// The layer state is set directly here, bypassing any pending transition.
		m_currLayerState = LayerState.Idle;

		base.EnterMatch();
	}

	/// <summary>
	/// Update the drawing back of the arm as the player/CPU aims at a target
	/// </summary>
	/// <param name="aimAngle">Aim angle.</param>
	public override void AimAt( float aimAngle )
	{
		if(m_currLayerState != LayerState.Aim)
		{
			// Starts a 0.125 s blend into aim the first time aiming is requested.
			EnterLayerState(LayerState.Aim);
		}
		
		m_aimAngle = aimAngle;
		// The angle maps linearly onto the aim clip: 45 gives 0.25, 90 gives 0.5, 125 gives about
		// 0.69.
		float playPos = m_aimAngle/180.0f;
		m_anim.Play(m_animStateAimHash, m_animLayerAimIndex, playPos);
	}

	/// <summary>
	/// To avoid the pop when transitioning from idle, breathe to aim, which has a crossfade in animator we do lots of transition pre-calculator
	/// and check time calculations in Update
	/// </summary>
	/// <param name="next">Next.</param>
	/// <param name="time">Time.</param>
	/// <param name="delay">Delay.</param>
	private void EnterLayerState(LayerState next, float time = 0.125f, float delay = 0.0f)
	{
		// A time of zero or less applies the target layer weights at once instead of blending.
		if(time <= 0.0f)
		{
			m_currLayerState = LayerState.Aim;

			switch(next)
			{
				case LayerState.Idle:
					m_anim.SetLayerWeight(m_animLayerBaseIndex, 1.0f);
					m_anim.SetLayerWeight(m_animLayerAimIndex, 0.0f);
					m_anim.SetLayerWeight(m_animLayerBreatheIndex, 0.0f);
					break;

				case LayerState.Aim:
					m_anim.SetLayerWeight(m_animLayerBaseIndex, 0.0f);
					m_anim.SetLayerWeight(m_animLayerAimIndex, 1.0f);
					m_anim.SetLayerWeight(m_animLayerBreatheIndex, 1.0f);
					break;
			}
		}

		// A transition toward the same target is not restarted, so repeated calls per frame do not
		// reset progress.
		if(m_currLayerState != next && m_transitionNextLayerState != next)
		{
			m_currLayerState = LayerState.Transition;
			m_transitionNextLayerState = next;

			m_layerTransitionStart = 0.0f;
			m_layerTransitionAmount = 0.0f;
			m_layerTransitionCurr = 0.0f;
			// The 0.01 floor keeps the division in Update away from zero.
			m_layerTransitionTime = Mathf.Max(time, 0.01f );
			m_layerTransitionDelay = delay;
		}
	}

	/// <summary>
	/// Manage the crossfade states, the animator Play code only works at a specific normalized time, in-between really isn't applicable
	/// so we manage those transitions here, which provides a smoothing between idle and aiming
	/// </summary>
	private void Update()
	{
		float deltaTime = Time.deltaTime;

		switch( m_currLayerState )
		{
			case LayerState.Idle:
				break;

			case LayerState.Aim:
				// if we're in an idle animation, we want to have a baby breathing state blend instead of a hard normalized time request
				if( m_anim.GetCurrentAnimatorStateInfo(0).IsName("Idle") )
				{
					EnterLayerState(LayerState.Idle, 0.0f );
				}
				else
				{
					// Phase within the breath cycle; with a 2 s duration at Time.time 5.5 this
					// gives 1.5, so the curve is read at 0.75.
					float curveTime = Time.time % m_breathDuration;
					float anim01 = m_breathCurve.Evaluate( Mathf.Clamp01(curveTime/m_breathDuration) );
					m_anim.SetLayerWeight(m_animLayerBreatheIndex, anim01 );
				}
				break;

			case LayerState.Transition:
				if(m_layerTransitionDelay > 0.0f)
				{
					m_layerTransitionDelay -= deltaTime;
				}
				else
				{
					m_layerTransitionAmount += deltaTime;
					// With the default 0.125 s time, about 16 ms per frame reaches 1 after roughly
					// 8 frames.
					float lerpAmount = m_layerTransitionAmount/m_layerTransitionTime;
					// Lerp clamps its factor, so overshooting on the last frame still yields
					// exactly 1.
					m_layerTransitionCurr = Mathf.Lerp(m_layerTransitionStart, 1.0f, lerpAmount );

					switch(m_transitionNextLayerState)
					{
						case LayerState.Idle:
							m_anim.SetLayerWeight(m_animLayerBaseIndex, m_layerTransitionCurr );
							// Base and aim/breathe weights always sum to 1 on each frame of the
							// blend.
							m_anim.SetLayerWeight(m_animLayerAimIndex, 1.0f - m_layerTransitionCurr );
							m_anim.SetLayerWeight(m_animLayerBreatheIndex, 1.0f - m_layerTransitionCurr );
							break;

						case LayerState.Aim:
							m_anim.SetLayerWeight(m_animLayerBaseIndex, 1.0f - m_layerTransitionCurr );
							m_anim.SetLayerWeight(m_animLayerAimIndex, m_layerTransitionCurr );
							m_anim.SetLayerWeight(m_animLayerBreatheIndex, m_layerTransitionCurr );
							break;
					}

					// Only after a full blend does the state settle and the pending target clear
					// to Null.
					if(lerpAmount >= 1.0f )
					{
						m_currLayerState = m_transitionNextLayerState;
						m_transitionNextLayerState = LayerState.Null;
					}
				}

				break;
		}
	}

	/// <summary>
	/// Fully draw out the arm during the windup into a new state, and have it reset when complete
	/// </summary>
	/// <param name="angle">Angle.</param>
	public override void Shoot( float angle )
	{
		// make sure we're in a layer state , just in case
		if(m_currLayerState != LayerState.Aim)
		{
			// Snaps into aim with no blend so the shot pose below is applied at full weight.
			EnterLayerState(LayerState.Aim, 0.0f, 0.0f);
		}

		// Same mapping as AimAt: angle 90 plays at 0.5.
		float playPos = angle/180.0f;
		m_anim.Play(m_animStateAimHash, m_animLayerAimIndex, playPos);

		// Waits 0.25 s so the release pose shows before a 0.125 s blend back to idle.
		EnterLayerState(LayerState.Idle, 0.125f, 0.25f );
		m_anim.SetTrigger(m_animShootTriggerHash);

		// Clears card triggers so a pending card selection cannot interrupt the shot.
		m_anim.ResetTrigger(m_triggerSelectCardHash);
		m_anim.ResetTrigger(m_triggerLeaveSelectCardHash);

		// The held arrow is hidden on release; EnterMatch shows it again.
		m_archerArrowVisual.gameObject.SetActive(false);
	}

	/// <summary>
	/// Sets an int trigger determining if the player has a good shot or a bad one
	/// </summary>
	/// <param name="afterShootIndex">After shoot index.</param>
	public override void AfterShoot(int afterShootIndex)
	{
		// Read by the animator to choose between good and bad after-shoot states.
		m_anim.SetInteger(m_animAfterShootHash,afterShootIndex);
		m_anim.ResetTrigger(m_animEnterMatchHash);
	}

	/// <summary>
	/// Resets back to a non-drawn idle breating state
	/// </summary>
	/// <param name="keepPlaying">If set to <c>true</c> keep playing.</param>
	public override void Idle( bool keepPlaying )
	{
		EnterLayerState(LayerState.Idle);
	}
	
	/// <summary>
	/// leaves the match screen, moves the character offscreen, reset back to default idle
	/// </summary>
	public override void LeaveMatch ( )
	{
		if(m_anim)
		{
			m_anim.SetTrigger(m_animLeaveMatchHash);
			ResetAllAnimTriggers();
		}
		base.LeaveMatch();
	}

	/// <summary>
	/// This determines if the end of match animation is victory, draw, or defeat, this is generic for all characters,
	/// but the characters have slew of different animations
	/// </summary>
	/// <param name="matchResult">Match result.</param>
	public override void EndOfMatchAnim( EndOfMatchResults.MatchResult matchResult )
	{
		// Offset by one so the first match result maps to 1 rather than 0.
		m_anim.SetInteger(m_animEndOfMatchHash, 1 + (int)matchResult );
	}

	/// <summary>
	/// Moves on screen, and plays one of 6 idle loops
	/// </summary>
	public override void EnterMenuScreen ( )
	{
		m_anim.SetTrigger(m_animEnterMenuHash);
		// Menu entry always starts on idle loop 1.
		SetMenuIdle(1);
	}

	/// <summary>
	/// All characters have 6 idle loops
	/// </summary>
	/// <param name="idleAnimIndex">Idle anim index.</param>
	public override void SetMenuIdle ( int idleAnimIndex )
	{
		m_anim.SetInteger(m_animMenuIdleHash,idleAnimIndex);
	}
	/// <summary>
	/// Exits the screen with a moment 
	/// </summary>
	public override void LeaveMenuScreen ( )
	{
		m_anim.SetTrigger(m_animLeaveMenuHash);
	}

	/// <summary>
	/// Determines if the character is wholly offscreen or not, so the main menu's RefreshMenuScreen can determine if
	/// the character has finished leaving the screen
	/// </summary>
	/// <returns><c>true</c> if this instance is leaving menu screen; otherwise, <c>false</c>.</returns>
	public override bool IsLeavingMenuScreen ( )
	{
		int testState = m_animStateMenuLeaveHash;
		int curState = m_anim.GetCurrentAnimatorStateInfo(m_animLayerBaseIndex).fullPathHash;
		// Compares full-path hashes, so only the LeaveScreen state under MainMenuAnimation counts.
		return testState == curState;
	}
	
	/// <summary>
	/// Gets the end of match current time.
	/// </summary>
	/// <returns>The end of match current time.</returns>
	public float GetEndOfMatchCurTime()
	{
		// Matched by short state names; any other state returns 0.
		if(m_anim.GetCurrentAnimatorStateInfo(m_animLayerBaseIndex).IsName("Victory") ||
		   m_anim.GetCurrentAnimatorStateInfo(m_animLayerBaseIndex).IsName("Defeat") ||
		   m_anim.GetCurrentAnimatorStateInfo(m_animLayerBaseIndex).IsName("Draw"))
		{
			return m_anim.GetCurrentAnimatorStateInfo(m_animLayerBaseIndex).normalizedTime;
		}
		
		return 0.0f;
	}

	

	/// <summary>
	/// Both bo, kikki, muu, and mango's powerup UI in the game that has the card and descriptions are placeholders, having the player petite arms
	/// of bo and kikki point to the populating UI replaces the placeholder, the petite arms will be the same in all future powers since it is
	/// Bo and Kikki in the lobby
	/// </summary>
	public override void EnterCardSelection()
	{
		if(m_anim)
		{
			m_anim.SetTrigger(m_triggerSelectCardHash);

			// Always idle variant 1 for card selection.
			int random = 1;
			m_anim.SetInteger(m_intSelectCardIdleHash,random);

			m_anim.ResetTrigger(m_triggerLeaveSelectCardHash);
		}
	}

	/// <summary>
	/// played when a player starts a match and chooses a power and it needs input
	/// </summary>
	public override void LeaveCardSelection()
	{
		if(m_anim)
		{
			m_anim.SetTrigger(m_triggerLeaveSelectCardHash);
			m_anim.ResetTrigger(m_triggerSelectCardHash);
		}
	}

	/// <summary>
	/// While in the lobby phase after selecting a power, this highlights that card for the animations, this does not set any variables to say
	/// this selection is locked in
	/// </summary>
	public override void FocusCard()
	{
		if(m_anim)
		{
			m_anim.SetTrigger(m_triggerFocusCardHash);
		}
	}
	
	/// <summary>
	/// Un-highlights the power
	/// </summary>
	public override void UnfocusCard()
	{
		if(m_anim)
		{
			m_anim.SetTrigger(m_triggerUnfocusCardHash);
		}
	}

	/// <summary>
	/// Performs the swipe animation of selecting a card and "USING" it
	/// </summary>
	public override void UsePower()
	{
		if(m_anim)
		{
			// Both power triggers are reset first so a stale PowerEnd cannot end the new power
			// animation immediately.
			m_anim.ResetTrigger(m_triggerUsePowerHash);
			m_anim.ResetTrigger(m_triggerPowerEndHash);
			m_anim.SetTrigger(m_triggerUsePowerHash);
		}
	}

	/// <summary>
	/// Skips to the CPU pose where it waits at the screen saying for the player to select their card
	/// </summary>
	public void UsePowerCPU()
	{
		if(m_anim)
		{
			// Play jumps straight to the CPU draw state with no crossfade.
			m_anim.Play(m_animStateUsePowerCPU);
			// Blends layers back to idle so the aim layer does not override the CPU pose.
			EnterLayerState(LayerState.Idle, 0.125f, 0.0f );
		}
	}

	/// <summary>
	/// Animation that closes down the card power dialog and returns to an aiming state
	/// </summary>
	public override void EndPower()
	{
		if(m_anim)
		{
			m_anim.SetTrigger(m_triggerPowerEndHash);
		}
	}

	/// <summary>
	/// The game prompt for selecting a power, this animates in the petite arms to reveal them...this is UI/gui based
	/// </summary>
	public override void DrawCardUI()
	{
		if(m_anim)
		{
			// Each of these two triggers is reset before the other is set, so only the latest
			// request is pending.
			m_anim.ResetTrigger(m_triggerPutAwayCardUI);
			m_anim.SetTrigger(m_triggerDrawCardUI);
		}
	}

	/// <summary>
	/// Opposite of the above, this closes the UI, and pulls away the arms
	/// </summary>
	public override void PutAwayCardUI()
	{
		if(m_anim)
		{
			m_anim.ResetTrigger(m_triggerDrawCardUI);
			m_anim.SetTrigger(m_triggerPutAwayCardUI);
		}
	}

	/// <summary>
	/// Wooden block bounce sfx, in case the arrow bounces off it
	/// </summary>
	public override void PlayArrowBounceSound() { ManagerSounds.Play("Arrow hit wall"); }

	/// <summary>
	/// Basic sound for hitting the target
	/// </summary>
	public override void PlayArrowHitSound() {	ManagerSounds.Play("Arrow hit");	}

	/// <summary>
	/// Plays the versus screen pose
	/// </summary>
	public override void PlayVersusAnimation() 
	{
		if(m_anim)
		{
			m_anim.Play(m_animStateVSScreenPoseHash);
		}
	}

	/// <summary>
	/// Determines if the main control (player or CPU) is playing this, so we can affect what is happening
	/// </summary>
	/// <returns><c>true</c> if this instance is playing versus animation; otherwise, <c>false</c>.</returns>
	public override bool IsPlayingVersusAnimation() 
	{ 
		if(m_anim)
		{
			// Only layer 0 is checked, compared by full path.
			return m_anim.GetCurrentAnimatorStateInfo(0).fullPathHash == m_animStateVSScreenPoseHash;
		}
		
		return false ;
	}
}
