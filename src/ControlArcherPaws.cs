using UnityEngine;

/// <summary>
/// Paws, the first training boss, shoots from a wooden contraption he rides into the match. The
/// contraption is part of the model and is hidden where Paws appears on his own (the end of boss
/// cutscene).
/// </summary>
public class ControlArcherPaws : ControlArcher
{
	private int m_animEnterGameHash = Animator.StringToHash("EnterGame");
	private int m_animShootHash = Animator.StringToHash("Shoot");
	private int m_animAimStateHash = Animator.StringToHash("Aim");
	private int m_animUsePowerHash = Animator.StringToHash("UsePowerEnter");
	private int m_triggerEndPower = Animator.StringToHash("EndPower");
	private int m_animStateVSScreenPoseHash = Animator.StringToHash("VSScreenPose");

	/// <summary>
	/// The contraption Paws rides and shoots from.
	/// </summary>
	public Transform m_visualContraption;

	private float m_aimAmount = 0.5f;
	private bool m_doAim = false;

	private void Awake()
	{
		if (m_visualContraption == null)
		{
			m_visualContraption = transform.Find("VisualContraption");
		}
	}

	public override float GetEnterScreenTime()
	{
		// The contraption rolls in, so the entry is a little longer than the mangos'.
		return 2.0f;
	}

	public override float GetRestingAnimTime()
	{
		return 0.5f;
	}

	/// <summary>
	/// Rolls in with the contraption, only from the OffScreen state so a repeated call does not
	/// replay the entry.
	/// </summary>
	public override void EnterMatch()
	{
		m_aimAngle = 90.0f;
		if (m_visualContraption != null)
		{
			m_visualContraption.gameObject.SetActive(true);
		}
		if (m_anim.GetCurrentAnimatorStateInfo(0).IsName("OffScreen"))
		{
			m_anim.SetTrigger(m_animEnterGameHash);
		}
		base.EnterMatch();
	}

	/// <summary>
	/// The aim clip covers 0 to 180 degrees, so 90 degrees is its middle (0.5).
	/// </summary>
	public override void AimAt(float aimAngle)
	{
		m_aimAmount = aimAngle / 180.0f;
		m_doAim = true;
		base.AimAt(aimAngle);
	}

	/// <summary>
	/// Holds the aim pose at the requested angle while the Aim state plays.
	/// </summary>
	private void Update()
	{
		if (m_anim == null)
		{
			return;
		}
		if (m_doAim && m_anim.GetCurrentAnimatorStateInfo(0).IsName("Aim"))
		{
			m_anim.Play(m_animAimStateHash, 0, m_aimAmount);
		}
	}

	public override void Shoot(float angle)
	{
		m_anim.SetTrigger(m_animShootHash);
		m_doAim = false;
	}

	public override void LeaveMatch()
	{
		m_aimAngle = 90.0f;
		m_doAim = false;
		base.LeaveMatch();
	}

	public override void UsePower()
	{
		m_doAim = false;
		if (m_anim)
		{
			m_anim.ResetTrigger(m_triggerEndPower);
			m_anim.Play(m_animUsePowerHash);
		}
	}

	public override void EndPower()
	{
		if (m_anim)
		{
			m_anim.SetTrigger(m_triggerEndPower);
		}
		m_doAim = true;
	}

	/// <summary>
	/// Plays the end clip; it may run before Start (cutscene), so the Animator is fetched here.
	/// </summary>
	public override void EndOfMatchAnim(EndOfMatchResults.MatchResult matchResult)
	{
		if (m_anim == null)
		{
			m_anim = GetComponent<Animator>();
		}
		m_anim.Play("EndGamePaws", 0);
	}

	public override void PlayVersusAnimation()
	{
		if (m_anim)
		{
			m_anim.Play(m_animStateVSScreenPoseHash);
		}
	}

	public override bool IsPlayingVersusAnimation()
	{
		if (m_anim)
		{
			return m_anim.GetCurrentAnimatorStateInfo(0).shortNameHash == m_animStateVSScreenPoseHash;
		}
		return false;
	}
}
