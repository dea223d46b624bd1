using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class PowerEarthquake : ActionPower
{
	/////////////////////////////////////////////////
	// members
	/////////////////////////////////////////////////
	public Transform m_earthquakeParticles;
	
	private ParticleSystem m_particlesInstance;
	private float m_effectTimer;
	private float m_rumbleTimer;
	
	/////////////////////////////////////////////////
	// types
	/////////////////////////////////////////////////
	
	/////////////////////////////////////////////////
	// public overrides
	/////////////////////////////////////////////////
	public override PowerType GetPowerType()
	{
		return PowerType.Earthquake;
	}
	
	public override Card GetCard()
	{
		return Card.Card2;
	}

	public override Elemental GetElement()
	{
		return Elemental.Fire;
	}

	public override bool CheckInput(ControlPlayerHuman player)
	{
		// A half-second delay after reset stops the touch that picked the power from also firing
		// it.
		m_effectTimer += Time.deltaTime;
		if (m_effectTimer < 0.5f)
		{
			return false;
		}

		Vector3 touchPos;
		ControlPlayerHuman.TouchResult result = player.GetPlayerSingleTouch(out touchPos);
		if (result == ControlPlayerHuman.TouchResult.InGame)
		{
			// inside game
			m_selectedPositions.Add(touchPos);
			return true;
		}
		return false;
	}
	
	public override bool DoAction(ControlPlayer player, string actionParams)
	{
		base.DoAction(player, actionParams);
		
		// This message has no parentheses, since GetMessage trims them.
		string[] positions = actionParams.Substring(0,actionParams.Length).Split(',');
		Vector3 pos = new Vector3(float.Parse(positions[0], CultureInfo.InvariantCulture), 
			float.Parse(positions[1], CultureInfo.InvariantCulture), 
			float.Parse(positions[2], CultureInfo.InvariantCulture));
		
		// fall board
		ManagerGame.instance.DoEarthquake(player);
		
		// delayed particles
		ManagerGame.instance.ExecDelayed(0.5f, delegate () 
		{
			m_rumbleTimer = 3.0f;
			ManagerSounds.Play ("Scene earthquake");
			if (m_earthquakeParticles)
			{
				m_particlesInstance = ManagerGame.InstantiateFX(m_earthquakeParticles).GetComponent<ParticleSystem>();
				m_particlesInstance.transform.parent = Camera.main.transform;                    
			}
		});
		
		// The particles are stopped one second after they start and destroyed four seconds later
		// so they can fade out.
		ManagerGame.instance.ExecDelayed(1.5f, delegate () 
		{
			if (m_particlesInstance != null)
			{
				m_particlesInstance.Stop();
				Destroy (m_particlesInstance.gameObject, 4.0f);
				m_particlesInstance = null;
			}			
		});
		
		CreateTouchFX(pos, Vector3.forward, 0.5f, 2.0f);
									  
		ResetAction();
		return true;
	}
	
	private void Update()
	{
		if (m_rumbleTimer > 0.0f)
		{
			float dt = Time.deltaTime;
			// Shaking strength falls with the remaining time, from 45 low and 15 high frequency at
			// the start down to zero.
			CameraMan.DoRumbleLF(15 * m_rumbleTimer);
			CameraMan.DoRumbleHF(5 * m_rumbleTimer);
			m_rumbleTimer -= dt;			
		}
	}
	
	public override void ResetAction()
	{
		m_effectTimer = 0.0f;
		base.ResetAction();
	}
	
	public override string GetMessage()
	{
		string msg = m_selectedPositions.Count > 0 ? m_selectedPositions[0].ToString().Trim(new char[]{'(', ')'}) : string.Empty;
		return msg;
	}
	
	// AI
	public GameStateAI ApplyPowerAI (GameStateAI currStateAI)
	{
		BoardPossibility newPlaces = new BoardPossibility(currStateAI.m_currTable);
		
		// destroy all colors
		foreach (TargetPlaceAI place in currStateAI.m_currTable.m_boardPlaces)
		{
			// Every cell is cleared of gem, frost and hiding, then refilled by a full respawn.
			newPlaces.m_boardPlaces[place.m_index].m_isFrozen = false;
			newPlaces.m_boardPlaces[place.m_index].m_isHidden = false;
			newPlaces.m_boardPlaces[place.m_index].m_gem = null;
		}
		
		// fall it
		TargetPlaceAI.SimulateTargetFall (newPlaces.m_boardPlaces, BoardAIFallMode.FullRespawn);
		
		if (newPlaces.m_hiddenByPlayer != HiddenByPlayer.None)
		{
			newPlaces.m_hiddenByPlayer = HiddenByPlayer.None;
		}
		
		// process power
		GameStateAI outState = new GameStateAI (currStateAI.m_computer, 
			currStateAI.m_enemy, 
			newPlaces, 
			currStateAI.m_isComputerTurn, BoardAIFallMode.FullRespawn,
			true, null);
		
		return outState;
	}

	//DoPower
	public override IEnumerator CoProcessAI(GameStateAI currState, float difficulty, float powerScale, float minThreshold, float maxThreshold, ActionPower.ProcessDoneCallback callback)
	{
		//do nothing if computer is players next move obligatory
		if(currState.m_forceChain != null)
			yield break;
		
		//do nothing if we haven't scored
		PlayerScore currComputerScore = currState.GetComputerScore();
		if (currComputerScore == null)
			yield break;
		
		//do nothing if there's no move that scores points for player
		GameStateAI currStateNoPower = currState.GetNextBestState(true, BoardAIFallMode.NoItems);
		if (currStateNoPower == null)
			yield break;
		
		// check for frozen or hidden cells
		bool hasFrozenOrEvaporate = false;
		for (int i = 0; i < currState.m_currTable.m_boardPlaces.Count; i++)
		{
			TargetPlaceAI place = currState.m_currTable.m_boardPlaces[i];
			if (place.m_isFrozen || place.m_isHidden)
			{
				hasFrozenOrEvaporate = true;
				break;
			}
		}
		
		// if computer activated sandstorm, do nothing
		if (currState.m_currTable.m_hiddenByPlayer == HiddenByPlayer.Computer)
		{
			yield break;
		}
		
		// if opponent activated sandstorm, go for it!
		if (currState.m_currTable.m_hiddenByPlayer == HiddenByPlayer.Opponent)
		{
			// A board hidden by the opponent gets the highest score this call allows.
			m_scoreAI = maxThreshold;
			
			// dont need to fake position
			m_selectedPositions.Clear();
			m_selectedPositions.Add (new Vector3(0.0f, 0.0f, 0.0f));
			
			callback(true);
			yield break;
		}
		
		// run simulation
		GameStateAI newState = ApplyPowerAI(currState);

		int pointsDelta = newState.GetComputerScore().IsBetterThan(currComputerScore);
		
		if (pointsDelta > 0)
		{
			//optimum points of this play
			float basePoints = 0.5f * Mathf.Min (1f, ((float)(pointsDelta))/(float)currState.GetTargetsPercentage(0.5f));

			// if there are frozen/hidden cells, boost it's value
			basePoints += hasFrozenOrEvaporate ? 0.5f : 0f;

			//if i play a normal move, how many points would my opponent get on it's next play
			//compare to the points he would get with the earthquake from the same position
			GameStateAI newStateNext = newState.GetNextBestState(true, BoardAIFallMode.NoItems);
			int pointsDeltaEnemy = newStateNext != null ? newStateNext.GetEnemyScore().IsBetterThan(currStateNoPower.GetEnemyScore()) : 0;

			m_scoreAI = Mathf.Max(0f, Mathf.Min(1f, basePoints));
			// dont need to fake position
			m_selectedPositions.Clear();
			m_selectedPositions.Add (new Vector3(0.0f, 0.0f, 0.0f));
			
			callback(true);
			yield break;
		}
		yield break;
	}
}
