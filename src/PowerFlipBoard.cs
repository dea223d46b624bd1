/*
 * Implements an ice power that turns the board 180 degrees. A touch only counts half a second
 * after the last reset. DoAction then rotates the board and plays a tornado effect and sound. For
 * the AI, ApplyPowerAI briefly flips the live board to rebuild the placements. CoProcessAI rates
 * every move the flip opens up and picks the best one within the thresholds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class PowerFlipBoard : ActionPower
{
	/////////////////////////////////////////////////
	// members
	/////////////////////////////////////////////////
	public Transform m_cantTouchParticles;
	public Transform m_tornadoParticles;

	private float m_effectTimer;

	/////////////////////////////////////////////////
	// types
	/////////////////////////////////////////////////
	
	/////////////////////////////////////////////////
	// public overrides
	/////////////////////////////////////////////////
	public override PowerType GetPowerType()
	{
		return PowerType.FlipBoard;
	}
	
	public override Card GetCard()
	{
		return Card.Card2;
	}

	public override Elemental GetElement()
	{
		return Elemental.Ice;
	}

	public override bool CheckInput(ControlPlayerHuman player)
	{
		// ResetAction sets the timer back to zero, so touches during the first 0.5 s after a reset
		// are ignored.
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
		
		string[] positions = actionParams.Substring(0,actionParams.Length).Split(',');
		Vector3 pos = new Vector3(float.Parse(positions[0], CultureInfo.InvariantCulture), 
			float.Parse(positions[1], CultureInfo.InvariantCulture), 
			float.Parse(positions[2], CultureInfo.InvariantCulture));
		
		// rotate
		ManagerGame.instance.m_board.RotateBoard(player, new Vector3(0.0f, 0.0f, 180.0f),
			ManagerGame.instance.m_playerTurnCounter, 1.50f, true);
		
		CreateTouchFX(pos, Vector3.forward, 0.25f, 2.0f);

		if (m_tornadoParticles)
		{
			// tornado
			ParticleSystem tornadoParticles = ManagerGame.InstantiateFX(m_tornadoParticles).GetComponent<ParticleSystem>();
			
			// Emission stops after 1.5 s, the same duration given to the rotation, and the object
			// is removed a second later; the check covers it being destroyed in the meantime.
			ManagerGame.instance.ExecDelayed(1.5f, delegate()
			{
				if (tornadoParticles)
				{
					tornadoParticles.Stop();
					Destroy (tornadoParticles.gameObject, 1.0f);
				}
			});
		}
		
		ManagerSounds.Play ("Scene tornado");
		
		ResetAction();
		return true;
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
		// The steps below turn the live board at once, run GenerateAngles for the side whose turn
		// it is against that orientation, then restore the rotation returned by the first call;
		// keep this order, or the angles would be built unflipped or the scene board left turned.
		BoardPossibility newPlaces = new BoardPossibility(currStateAI.m_currTable);
		
		// rotate
		Quaternion oldRot = ManagerGame.instance.m_board.RotateBoardImmidiate (new Vector3(0.0f, 0.0f, 180.0f), true);
		
		// generate new angles
		if (currStateAI.m_isComputerTurn)
		{
			TargetPlaceGame.GenerateAngles(currStateAI.m_computer, newPlaces.m_boardPlaces);
		}
		else
		{
			TargetPlaceGame.GenerateAngles(currStateAI.m_enemy, newPlaces.m_boardPlaces);
		}
		
		// rotate back		
		ManagerGame.instance.m_board.RotateBoardImmidiate (oldRot);
		
		// process power
		GameStateAI outState = new GameStateAI (currStateAI.m_computer, 
			currStateAI.m_enemy, 
			newPlaces, 
			currStateAI.m_isComputerTurn, BoardAIFallMode.FullRespawn, 
			true, currStateAI.m_forceChain);
		
		return outState;
	}
	
	//DoPower
	public override IEnumerator CoProcessAI (GameStateAI currState, float difficulty, float powerScale, float minThreshold, float maxThreshold, ActionPower.ProcessDoneCallback callback)
	{
		//do nothing if computer is players next move obligatory
		if(currState.m_forceChain != null)
			yield break;
		
		//do nothing if we haven't scored
		PlayerScore currComputerScore = currState.GetComputerScore();
		if (currComputerScore == null)
			yield break;
		
			
		GameStateAI currStateFlip = ApplyPowerAI(currState);
		
		if (currStateFlip == null)
		{
			Console.LogError("Power Flip Board: flipped GameStateAI is null!");
			yield break;
		}
		
		if (currStateFlip.GetComputerScore() == null)
			yield break;
		
		List<System.Tuple<TargetPlaceAIChain, float>> chainPossibilities = new List<System.Tuple<TargetPlaceAIChain, float>>();
		
		int pointsDelta = 0;
		float score = 0;
		
		//iterate through all possible moves after the flip
		for (int i=0; i < currStateFlip.GetMoveResultCount(); i++)
		{
			// Each move result gets its own frame, spreading the search over time.
			yield return null;
			
			// Moves whose last chain already exists in the unflipped state are skipped, leaving
			// only moves the flip creates.
			BoardPossibility board = currStateFlip.GetMoveResult(i);
					
			//case when there's no move for me, or it result in blocking enemy (not our problem here, this case is solved when checking getsnextbestmove for enemy)
			if (currState.MoveExistInState(board.m_lastChain))
				continue;
				
			pointsDelta = board.GetComputerScore().IsBetterThan(currComputerScore);
				
			// The gain is divided by GetTargetsPercentage(0.4f) and clamped to 0..1; if that
			// returns 10, a gain of 4 scores 0.4, kept only if it lies between minThreshold and
			// maxThreshold.
			if (pointsDelta > 0)
			{
				//optimum points of this play
				score = Mathf.Max(0f, Mathf.Min(1f, ((float)(pointsDelta))/(float)currState.GetTargetsPercentage(0.4f)));
					
				if (score >= minThreshold && score <= maxThreshold)
					chainPossibilities.Add(new System.Tuple<TargetPlaceAIChain, float>(board.m_lastChain, score));
					
					
			}
		}
				
		if (chainPossibilities.Count <= 0)
		{
			Console.Log ("Power Burn Chain: Possibilities array is empty!");
			yield break;
		}
		
		//sort it by descending score
		chainPossibilities.Sort(delegate(System.Tuple<TargetPlaceAIChain, float> a, 
																						System.Tuple<TargetPlaceAIChain, float> b) {
																							
					// Returning 1 when b scores higher puts the highest score first, so choice 0
					// below is the best move.
					if (b.Item2 > a.Item2)																	
						return 1;
					else if (b.Item2 < a.Item2)
						return -1;
					else 
						return 0;
		});
		
		int choice = 0;
		
				
		m_chosenChain = chainPossibilities[choice].Item1;
		
		m_scoreAI = chainPossibilities[choice].Item2;
			
		// A zero position gives GetMessage a string that DoAction can parse.
		m_selectedPositions.Clear();
		m_selectedPositions.Add(new Vector3(0.0f, 0.0f, 0.0f));
		
		callback(true);
			
		yield break;
		
	}
}
