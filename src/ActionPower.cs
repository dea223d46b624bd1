using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class ActionPower : ActionBase
{
	// Communication
	[HideInInspector]
	public List<Vector3>	m_selectedPositions;				// positions touched by user
	public int				m_minTargetCount;					// minimum positions needed to enable this power
	public bool				m_havePower = true;					// does the player have this power
	public Transform		m_touchParticles;					// effect for when the player touches a location
	public float			m_touchParticlesHitTime = 0.75f;	// After this amount of time pass, the action will be performed
	protected Transform		m_cantTouchParticleInstance;

	// Cooldown
	private int				m_cooldown = 2;						// number of turns to wait before use again 
	/// <summary>
	/// The arrays are indexed by player index, so exactly two players are supported.
	/// </summary>
	private int[]			m_currCooldown = new int[2];		// time until the card can be reused again by player1 || player2
	private int[]			m_currCooldownTurnCounter = new []{-1, -1};	// store current turn couinter to avoid updating cooldown twice

	// AI
	[HideInInspector]
	public float			m_scoreAI;
	
	// TUTORIAL
	protected TargetPlaceAIChain			m_chosenChain;			// the chain that was chosen for the AI to do (needs to be cached because game is interactive)
	
	public delegate void ProcessDoneCallback(bool result);	
	
	public abstract Card GetCard();
	public abstract Elemental GetElement();

	/// <summary>
	/// Code is the element letter followed by the card index, for example Fire with card 2 gives
	/// "F2". An unknown element gives an empty string.
	/// </summary>
	public override string GetCode()
	{
		switch(GetElement())
		{
			case Elemental.Fire:
				return "F" + (int)GetCard();
			case Elemental.Ice:
				return "I" + (int)GetCard();
			case Elemental.Magic:
				return "M" + (int)GetCard();
		}
		return string.Empty;
	}

	public void InitCooldown()
	{
		Elemental element = GetElement();
		Card card = GetCard();
		switch(element)
		{
		case Elemental.Fire:
			m_cooldown = PlayerProfile.gameData.gameVars.cardsCooldown.fire[(int)card];
			break;
		case Elemental.Ice:
			m_cooldown = PlayerProfile.gameData.gameVars.cardsCooldown.ice[(int)card];
			break;
		case Elemental.Magic:
			m_cooldown = PlayerProfile.gameData.gameVars.cardsCooldown.magic[(int)card];
			break;
		}
	}

	public int GetCooldown()
	{
		return m_cooldown;
	}

	public int GetCurCooldown(int playerIndex)
	{
		return m_currCooldown[playerIndex];
	}

	public bool IsCooldownDone(int playerIndex)
	{
		return m_currCooldown[playerIndex] <= 0;
	}

	public void UpdateCooldown(int playerIndex, int turnCounter)
	{
		// Decrements at most once per turn counter value, so repeated calls in the same turn do
		// not shorten the cooldown.
		if(m_currCooldown[playerIndex] > 0 && m_currCooldownTurnCounter[playerIndex] < turnCounter)
		{
			m_currCooldown[playerIndex] = Mathf.Max(0, m_currCooldown[playerIndex] - 1);
			m_currCooldownTurnCounter[playerIndex] = turnCounter;
		}
	}

	public void ResetCooldown(int playerIndex)
	{
		m_currCooldown[playerIndex] = 0;
		m_currCooldownTurnCounter[playerIndex] = -1;
	}

	public virtual PowerType GetPowerType()
	{
		return PowerType.None;
	}
	
	public virtual bool CheckInput(ControlPlayerHuman player)
	{
		return false;
	}
	
	public virtual bool DoAction(ControlPlayer player, string actionParams)
	{
		// The cooldown starts when the action is used, and the current round is stored so it does
		// not tick down in that same round.
		m_currCooldown[player.m_index] = m_cooldown;
		m_currCooldownTurnCounter[player.m_index] = ManagerGame.instance.m_currRound;
		return false;
	}
	
	public virtual void CreateTouchFX(Vector3 pos, Vector3 normal, float moveDuration = 0.75f , float deathTime = 2.0f, bool curved = false)
	{
		if(m_touchParticles) 
		{
			// The trail starts from a fixed point below the board and travels to pos.
			Vector3 origin = new Vector3(0.0f, -10.0f, 0.0f);
			
			GameObject fx = ManagerGame.InstantiateFX(m_touchParticles, origin, Quaternion.LookRotation(normal)).gameObject;
			
			ActionPowerTrailFX actionFX = fx.GetComponent<ActionPowerTrailFX>();
			if(actionFX != null)
			{
				actionFX.SetupTrailFX(origin, pos, curved, moveDuration);
			}
			
			// Destroy if timed out .. we should destroy in lifetime, but whatever
			DestroyObject(fx, deathTime);
		}
	}	
	
	public override void ResetAction()
	{
		m_selectedPositions.Clear();
	}
	
	public virtual IEnumerator CoProcessAI(GameStateAI currState, float difficulty, float powerScale, float minThreshold, float maxThreshold, ProcessDoneCallback callback)
	{
		m_scoreAI = 0.0f;
		yield break;
	}

	public TargetPlaceAIChain GetObligatoryChain()
	{
		return m_chosenChain;
	}
}
