using UnityEngine;

/// <summary>
/// The Mango character plays different end of game and versus clips depending on the mango type
/// </summary>
public class ControlArcherMango : ControlArcher
{
	private int m_animEndGameBoolHash = Animator.StringToHash("IsEndGameScreen");
	private int m_animEnterGameHash = Animator.StringToHash("EnterGame");
	private int m_animShootHash = Animator.StringToHash("Shoot");
	private int m_animAimStateHash = Animator.StringToHash("Aim");
	private int m_animUsePowerHash = Animator.StringToHash("UsePowerEnter");
	private int m_triggerEndPower = Animator.StringToHash("EndPower");
	
	private float m_aimAmount = 0.5f;
	
	private bool m_doAim = false;
	
	/// <summary>
	/// The time it takes to enter the screen
	/// </summary>
	/// <returns>The enter screen time.</returns>
	public override float GetEnterScreenTime()
	{
		return 1.5f;
	}

	/// <summary>
	/// the time it takes to be able to draw an arm back and aim
	/// </summary>
	/// <returns>The rest anim time.</returns>
	public override float GetRestingAnimTime()
	{
		return 0.25f;
	}

	/// <summary>
	/// Sets up the base archer
	/// </summary>
	public override void Start()
	{
		base.Start();
	}

	/// <summary>
	/// Initial set-up when entering the screen
	/// </summary>
	public override void EnterMatch( )
	{
		// Resets the stored angle to 90 degrees on every entry.
		m_aimAngle = 90.0f;
		
		// The entry trigger fires only from the OffScreen state, so calling this while already on
		// screen does not replay the entry.
		if(m_anim.GetCurrentAnimatorStateInfo(0).IsName("OffScreen"))
		{
			m_anim.SetTrigger(m_animEnterGameHash);			
		}
		base.EnterMatch();
	}

	/// <summary>
	/// Rotate the arm to point toward the aim location
	/// </summary>
	/// <param name="aimAngle">Aim angle.</param>
	public override void AimAt( float aimAngle )
	{
		// Normalized aim time: 90 degrees gives 0.5 and 135 gives 0.75.
		m_aimAmount = aimAngle/180.0f;
		base.AimAt( aimAngle );
	}

	/// <summary>
	/// Because of end-time animations and crossfades, we need to update the aiming model once the crossfade has completed
	/// </summary>
	private void Update()
	{
		AnimatorStateInfo stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);
		//due to crossfade, we wanna do aiming offset updating after the anim is all the way in
		if(stateInfo.IsName("UsePowerEnd") && stateInfo.normalizedTime >= 0.9f)
		{
			// Once the power end clip is 90% done, the aim pose is forced so the arm matches the
			// current angle.
			m_anim.Play(m_animAimStateHash, 0, m_aimAmount);
			m_doAim = true;
		}
		if(!m_doAim)
		{
			// Starts the aim crossfade only when the entry clip is three quarters done and already
			// heading to Aim.
			if(m_anim.GetNextAnimatorStateInfo(0).IsName("Aim") && stateInfo.IsName("EnterScreen") && stateInfo.normalizedTime >= 0.75f)
			{
				// Starts the crossfade at the current aim amount so the arm does not jump on
				// arrival.
				m_anim.CrossFade(m_animAimStateHash, 0.25f, 0, m_aimAmount);
				m_doAim = true;
			}
		}
		if(m_doAim && stateInfo.IsName("Aim"))
		{
			// Replaying Aim every frame at the stored time holds the arm at the requested angle
			// rather than letting the clip run.
			m_anim.Play(m_animAimStateHash, 0, m_aimAmount);
		}
	}

	/// <summary>
	/// Plays the shoot animation
	/// </summary>
	/// <param name="angle">Angle.</param>
	public override void Shoot( float angle )
	{
		m_anim.SetTrigger(m_animShootHash);
		// Stops the per-frame aim override so the shoot animation can play.
		m_doAim = false;
	}

	/// <summary>
	/// Resets the aim angle when leaving the match
	/// </summary>
	public override void LeaveMatch ( )
	{
		m_aimAngle = 90.0f;
		base.LeaveMatch();
	}

	/// <summary>
	/// Convenience function, same name as bo and kikki but not really called on all power cards
	/// </summary>
	public override void UsePower()
	{
		m_anim.ResetTrigger(m_triggerEndPower);
		// Stops the Update aim override so the power clip is not replaced each frame.
		m_doAim = false;
		if(m_anim)
		{
			m_anim.Play(m_animUsePowerHash);
		}
	}

	/// <summary>
	/// Convenience function, same name as bo and kikki but not really called on all power cards
	/// </summary>
	public override void EndPower()
	{
		if(m_anim)
		{
			m_anim.SetTrigger(m_triggerEndPower);
		}
		// Re-enables aiming; Update only applies it while the Aim state is current.
		m_doAim = true;
	}

	/// <summary>
	/// Performs the end of game animation, in case the mango type changed
	/// </summary>
	/// <param name="matchResult">Match result.</param>
	public override void EndOfMatchAnim( EndOfMatchResults.MatchResult matchResult )
	{
		// Only the four mango models play an end animation; any other model does nothing.
		switch(m_archerModel)
		{
		case ArcherModel.Enemy02_Mango:
			m_anim.Play("EndGameMango", 0);
			break;
		case ArcherModel.Enemy03_FireMango:
			m_anim.Play("EndGameMangoFire", 0);
			break;
		case ArcherModel.Enemy04_SnowMango:
			m_anim.Play("EndGameMangoIce", 0);
			break;
		case ArcherModel.Enemy05_GhostMango:
			m_anim.Play("EndGameMangoGhost", 0);
			break;
		}
	}

	/// <summary>
	/// Plays the versus screen pose for the mango type
	/// </summary>
	public override void PlayVersusAnimation()
	{
		if(m_anim)
		{
			switch(m_archerModel)
			{
			case ArcherModel.Enemy02_Mango:
				m_anim.Play(Animator.StringToHash("VSScreenPoseMango"));
				break;
			case ArcherModel.Enemy03_FireMango:
				m_anim.Play(Animator.StringToHash("VSScreenPoseMangoFire"));
				break;
			case ArcherModel.Enemy04_SnowMango:
				m_anim.Play(Animator.StringToHash("VSScreenPoseMangoIce"));
				break;
			case ArcherModel.Enemy05_GhostMango:
				// Ghost Mango shares the generic VSScreenPose state name.
				m_anim.Play(Animator.StringToHash("VSScreenPose"));
				break;
			}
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
			switch(m_archerModel)
			{
			case ArcherModel.Enemy02_Mango:
				// Hashes of bare state names are compared with shortNameHash, which excludes the
				// layer name.
				return m_anim.GetCurrentAnimatorStateInfo(0).shortNameHash == Animator.StringToHash("VSScreenPoseMango");
			case ArcherModel.Enemy03_FireMango:
				return m_anim.GetCurrentAnimatorStateInfo(0).shortNameHash == Animator.StringToHash("VSScreenPoseMangoFire");
			case ArcherModel.Enemy04_SnowMango:
				return m_anim.GetCurrentAnimatorStateInfo(0).shortNameHash == Animator.StringToHash("VSScreenPoseMangoIce");
			case ArcherModel.Enemy05_GhostMango:
				return m_anim.GetCurrentAnimatorStateInfo(0).shortNameHash == Animator.StringToHash("VSScreenPose");
			}
		}
		
		// Also returned for models not listed in the switch.
		return false;
	}
}
