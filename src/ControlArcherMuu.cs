using UnityEngine;

/// <summary>
/// The Muu character has some special animations since Muu is an antelope cow, which has no back arm for bo and kikki to do
/// similar animations, what it does have are two antlers that shoot the fireworks
/// </summary>
public class ControlArcherMuu : ControlArcher
{
	private int m_animEnterGameHash = Animator.StringToHash("EnterGame");
	private int m_animShootHash = Animator.StringToHash("Shoot");
	private int m_animArrowIndexHash = Animator.StringToHash("ArrowIndex");
	private int m_animAimLeftStateHash = Animator.StringToHash("AimLeft");
	private int m_animAimRightStateHash = Animator.StringToHash("AimRight");
	private int m_animUsePowerHash = Animator.StringToHash("UsePowerEnter");
	private int m_triggerEndPowerHash = Animator.StringToHash("PowerEnd");
	private int m_boolFirstEntry = Animator.StringToHash("firstEntry");
	private int m_animStateVSScreenPoseHash = Animator.StringToHash("VSScreenPose");
	
	private float m_aimAmount = 0.5f;
	
	private bool m_doAim = false;
	/// <summary>
	/// Set by AimAt and cleared by Shoot, so the aim crossfade in Update starts only once per shot.
	/// </summary>
	private bool m_readyToAim = false;
	
	/// <summary>
	/// The two fireworks antlers get toggled off reaching 0
	/// </summary>
	public Transform m_antlerRight; 
	public Transform m_antlerLeft;

	public override bool WaitProcessToAim( ) 
	{ 
		// True means callers wait for the entry before aiming.
		return true;
	}

	/// <summary>
	/// Muu has an initial entry screen with a camera zoom out from the open area she is in, since this is all part of
	/// a single animation, the entry time is two seconds for subsequent entries
	/// </summary>
	/// <returns>The enter screen time.</returns>
	public override float GetEnterScreenTime()
	{
		// firstEntry is true from Start until the first shot, so only the first entry uses the
		// long 4.5 s intro.
		if(m_anim.GetBool(m_boolFirstEntry))
		{
			return 4.5f;
		}
		return 2.0f;
	}

	/// <summary>
	/// Any character with an entry animation has a resting anim time (players wait for this, CPU is faster)
	/// </summary>
	/// <returns>The rest anim time.</returns>
	public override float GetRestingAnimTime()
	{
		return 1.0f;
	}

	/// <summary>
	/// Setup the first entry bool to play a longer intro entry
	/// </summary>
	public override void Start()
	{
		base.Start();
		// Set after base.Start, so the Animator already exists when the bool is written.
		m_anim.SetBool(m_boolFirstEntry, true);
	}

	/// <summary>
	/// This plays an normal entry animation or the initial one that allows
	/// the camera to zoom out from the island
	/// </summary>
	public override void EnterMatch( )
	{
		// Entry, arrow count and sound happen only from OffScreen, so a repeated call plays
		// nothing twice.
		if(m_anim.GetCurrentAnimatorStateInfo(0).IsName("OffScreen"))
		{
			m_aimAngle = 0.45f;
			m_anim.SetTrigger(m_animEnterGameHash);
			// Two shots per load, one from each antler; Shoot counts this down.
			m_anim.SetInteger(m_animArrowIndexHash, 2 );

			if(m_anim.GetBool(m_boolFirstEntry))
			{
				// Picks the long cutscene sound only while the first-entry bool is still set.
				ManagerSounds.Play("muu cutscene", 0.5f);
			}
			else
			{
				ManagerSounds.Play("muu enter", 0.5f);	
			}
		}
		base.EnterMatch();
	}

	/// <summary>
	/// Muu only has one drawback trigger (the one on the left) and manages crossfading between aiming states like bo and kikki
	/// </summary>
	/// <param name="aimAngle">Aim angle.</param>
	public override void AimAt( float aimAngle )
	{
		m_readyToAim = true;
		
		// 0-90 aim
		if(aimAngle > 90.0f)
		{
			m_aimAmount = aimAngle/90.0f - 1.0f;
		}
		else
		{
			m_aimAmount = aimAngle/90.0f;
		}
		
		base.AimAt( aimAngle );
	}

	/// <summary>
	/// If the entry has been completed, then allow for aiming, since Muu uses the normalizedTime to determine the position it drawns
	/// the back, a different method than the crossfadeLayers used by bo and kikki
	/// </summary>
	private void Update()
	{
		AnimatorStateInfo stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
		
		// 0-90 aim
		if(m_readyToAim && !m_doAim && stateInfo.IsName("Idle"))
		{
			// The side is chosen from the stored angle once, when the crossfade from Idle starts.
			if(m_aimAngle > 90.0f)
			{
				m_anim.CrossFade(m_animAimRightStateHash, 0.25f, 0, m_aimAmount);
			}
			else
			{
				m_anim.CrossFade(m_animAimLeftStateHash, 0.25f, 0, m_aimAmount);
			}
			m_doAim = true;
		}

		// we want an 0-90 ANGLE to map to an 0-1NormalizedTime value, so that means
		// min angle = 0, but max angle will == 0 as well, so we have two animations. trickery was needed, since unity animator
		// has some odd offset issues with aiming, setting it to 45-90 works
		if(m_doAim)
		{
			// Play at the stored time each frame pins the antler pose to the current angle.
			if(stateInfo.IsName("AimLeft") || stateInfo.IsName("AimRight"))
			{
				m_anim.Play(m_aimAngle > 90.0f ? m_animAimRightStateHash : m_animAimLeftStateHash, 0, m_aimAmount);
			}
		}

		// Both antlers are shown again during AfterShoot, so a hidden antler reappears after every
		// shot.
		if(stateInfo.IsName("AfterShoot"))
		{
			if(m_antlerRight && !m_antlerRight.gameObject.activeSelf)
			{
				m_antlerRight.gameObject.SetActive(true);
			}
			
			if(m_antlerLeft && !m_antlerLeft.gameObject.activeSelf)
			{
				m_antlerLeft.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Toggled the specific left or right fireworks antler off, and plays the launch firework SFX, resets back to normal idle
	/// </summary>
	/// <param name="angle">Angle.</param>
	public override void Shoot( float angle )
	{
		// The counter is decremented before the trigger, so the check below sees the new count.
		m_anim.SetInteger(m_animArrowIndexHash, m_anim.GetInteger(m_animArrowIndexHash) - 1 );
		m_anim.SetTrigger(m_animShootHash);

		// At zero or below the recharge sound plays.
		if(m_anim.GetInteger(m_animArrowIndexHash) <= 0)
		{
			ManagerSounds.Play("muu recharge antlers");
		}
		
		// The right antler fires only from AimRight; any other state fires the left one if it
		// exists.
		if(m_anim.GetCurrentAnimatorStateInfo(0).IsName("AimRight") && m_antlerRight)
		{
			m_antlerRight.gameObject.SetActive(false);
			// The last argument differs in sign between sides, -0.75 for right and +0.75 for left.
			ManagerSounds.Play("muu shoot", 0.0f, 1.0f, -0.75f);
		}
		else if(m_antlerLeft)
		{
			m_antlerLeft.gameObject.SetActive(false);
			ManagerSounds.Play("muu shoot", 0.0f, 1.0f, +0.75f);
		}
		
		m_doAim = false;
		m_readyToAim = false;
		// After the first shot, later entries use the short 2 s entry time.
		m_anim.SetBool(m_boolFirstEntry, false);
	}

	/// <summary>
	/// Leaves the match screen
	/// </summary>
	public override void LeaveMatch ( )
	{
		base.LeaveMatch();
	}

	/// <summary>
	/// Plays the card swipe animation
	/// </summary>
	public override void UsePower()
	{
		if(m_anim)
		{
			// Clearing m_doAim stops Update from overriding the power clip with aim poses.
			m_doAim = false;
			m_anim.Play(m_animUsePowerHash);
		}
	}

	/// <summary>
	/// Returns back to the aiming state, like a recovery with the card that was "used"
	/// </summary>
	public override void EndPower()
	{
		if(m_anim)
		{
			m_anim.SetTrigger(m_triggerEndPowerHash);
		}
	}

	/// <summary>
	/// Plays an end of game idle animation like the other characters
	/// </summary>
	/// <param name="matchResult">Match result.</param>
	public override void EndOfMatchAnim( EndOfMatchResults.MatchResult matchResult )
	{
		// Fetches the Animator here in case this runs before Start has set it.
		if(m_anim == null)
		{
			m_anim = GetComponent<Animator>();
			if( m_anim && !m_anim.isInitialized )
			{
				m_anim.Rebind();
			}
		}
		// The same end clip plays for every match result.
		m_anim.Play("EndGameMuu", 0);
	}

	public override void PlayArrowBounceSound() { ManagerSounds.Play("muu antler hit"); }
	public override void PlayArrowHitSound() {	ManagerSounds.Play("muu antler hit");	}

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
			return m_anim.GetCurrentAnimatorStateInfo(0).shortNameHash == m_animStateVSScreenPoseHash;
		}
		
		return false ;
	}
}
