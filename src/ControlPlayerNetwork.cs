using UnityEngine;

/// <summary>
/// Remote player. The aim angle and actions come from the network, and the aim is eased toward the
/// received angle.
/// </summary>
public class ControlPlayerNetwork : ControlPlayer
{
	// DECK INFORMATION
	protected Deck		m_deck;

	// NETWORK CONTROL VARS
	protected float m_networkAimingAngle = 90.1f;
	private float		m_lastAimingAngle;

	// WAITING FOR TURNS
	protected float 	m_enterScreenTimer;
	protected float		m_restingTimer;

	// Need to store this because we dont need to wait for entering screen and resting when dealing with power cards
	private bool		m_usedPowerCard;
	
	protected override void Start()
	{
		base.Start();

		// Build dummy deck for network player, this is useless, but we maintain dory bases!
		m_deck = new Deck();
		// Every card slot is set to 10, so deck checks on a remote player never fail for lack of
		// cards.
		for(int i = 0; i < m_deck.fire.Length; i++)
		{
			m_deck.fire[i] = 10;
		}
		for(int i = 0; i < m_deck.ice.Length; i++)
		{
			m_deck.ice[i] = 10;
		}
		for(int i = 0; i < m_deck.magic.Length; i++)
		{
			m_deck.magic[i] = 10;
		}

		m_networkAimingAngle = m_aimingAngle;
	}
	
	// ********************
	// DECK QUERIES
	// ********************

	public override Deck GetPlayerDeck()
	{
		return m_deck;
	}

	public void SetCurrPower(string powerCode)
	{
		// A power arriving mid-aim resets the arrow to resting and clears the drawn aim line.
		if(m_arrowStatus != ArrowStatus.Resting)
		{
			EnterArrowStatus(ArrowStatus.Resting);
			m_arrowLinePoints.Clear();
		}
		
		if(m_currPowerAction == null || (m_currPowerAction != null && m_currPowerAction.GetCode() != powerCode))
		{
			if(m_currPowerAction != null)
			{
				m_currPowerAction.gameObject.SetActive(false);
				m_currPowerAction.ResetAction();
			}
			m_currPowerAction = ManagerGame.instance.GetPower(powerCode);
			m_currPowerAction.gameObject.SetActive(true);
			ManagerGame.instance.SetPlayerPowerMode(m_currPowerAction.GetPowerType());
			if(m_archer != null && m_archer is ControlArcherBoAndKikki)
			{
				((ControlArcherBoAndKikki)m_archer).EnterCardSelection();
			}
		}
	}

	// receives aiming angle and updates arrow direction
	public virtual void SetRemoteArrowAimDir(float arrowAngle)
	{
		// The first aim update on a resting player starts the aim. Later updates only move the
		// target angle.
		if(m_arrowStatus != ArrowStatus.Aiming && m_arrowStatus != ArrowStatus.Shooting)
		{
			EnterArrowStatus(ArrowStatus.Aiming);
		}
		m_networkAimingAngle = arrowAngle;
	}

	public override void EnterArrowStatus(ArrowStatus newStatus)
	{
		switch(m_arrowStatus)
		{
		case ArrowStatus.Blocked:
		case ArrowStatus.Resting:
			if(newStatus == ArrowStatus.Aiming)
			{
				// Entering aim after a power card keeps both timers, so no wait is repeated. A fresh
				// turn restarts both timers, so the entry and resting animations play first.
				if(m_usedPowerCard == false)
				{
					m_enterScreenTimer = 0.0f;
					m_restingTimer = 0.0f;
				}
				m_usedPowerCard = false;
			}
			break;
		}
		base.EnterArrowStatus(newStatus);
	}

	public override bool DoPlayerAction(string powerCode, string actionParam)
	{
		bool didAction = base.DoPlayerAction(powerCode, actionParam);

		if(powerCode != "0" && didAction == true)
		{
			if(m_archer)
			{
				m_archer.Idle(true);
			}
			m_usedPowerCard = true;
		}
		return didAction;
	}

 	protected override void Update()
	{					
		// Eases toward the network angle at rate 4, which hides gaps between packets.
		m_aimingAngle = g_Misc.InterpolReal(m_aimingAngle, m_networkAimingAngle, 4.0f, Time.deltaTime);

		// ARCHER ANIMATION? OK, NOW WAIT UNTIL HE FINISHES
		float dt = Time.deltaTime;
		if(m_archer)
		{		
			m_enterScreenTimer += dt;
			// The base Update is held back until the archer's entry and resting animations finish,
			// so remote actions queue behind them.
			if(m_enterScreenTimer < m_archer.GetEnterScreenTime()) return;

			m_restingTimer += dt;
			if(m_restingTimer < m_archer.GetRestingAnimTime()) return;
		}	
		
		base.Update();
	}
}
