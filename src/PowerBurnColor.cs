/*
 * Implements a fire power that destroys every target sharing the touched target's color. For a
 * human player, CheckInput stores the touched targets' positions in m_selectedPositions.
 * GetMessage turns the first position into the action string. DoAction parses that string back,
 * finds the target at the point, and schedules staggered explosions and deaths for its color. For
 * the computer, ApplyPowerAI simulates the removal on a copied board, and CoProcessAI compares an
 * attacking color choice with a protective one before choosing where to touch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

public class PowerBurnColor : ActionPowerColorFocus
{
	/////////////////////////////////////////////////
	// members
	/////////////////////////////////////////////////
	public Transform m_cantTouchParticles;
	public Transform m_explodeParticles;
	
	/////////////////////////////////////////////////
	// types
	/////////////////////////////////////////////////
	
	/////////////////////////////////////////////////
	// public overrides
	/////////////////////////////////////////////////
	public override PowerType GetPowerType()
	{
		return PowerType.BurnColor;
	}
	
	public override Card GetCard()
	{
		return Card.Card1;
	}
	
	public override Elemental GetElement()
	{
		return Elemental.Fire;
	}
	
	public override bool CheckInput(ControlPlayerHuman player)
	{
		ControlTarget target = null;
		Vector3 touchPos;
		ControlPlayerHuman.TouchResult result = player.GetPlayerSingleTouch(out touchPos);
		// Touches are only taken while fewer positions are selected than m_minTargetCount; once
		// the count is reached, further touches are ignored.
		if (result == ControlPlayerHuman.TouchResult.InGame &&
			m_minTargetCount - m_selectedPositions.Count > 0)
		{
			// get collider
			Collider2D[] colliders = Physics2D.OverlapPointAll(touchPos);
			foreach(Collider2D collider in colliders)
			{
				// get control target
				target = collider.GetComponent<ControlTarget>();
				if (target)
				{
					if (!target.CanApplyPower(GetPowerType()))
					{
						// can't touch effect
						if (m_cantTouchParticles && m_cantTouchParticleInstance == null)
						{
							// The effect spawns only when no earlier one is alive; once Destroy
							// removes it a second later, the Unity null check passes again, so
							// rapid refused taps don't stack effects.
							m_cantTouchParticleInstance = ManagerGame.InstantiateFX(m_cantTouchParticles,
								touchPos + new Vector3(0.0f, 0.0f, -4.0f),
								Quaternion.LookRotation(Vector3.forward));
							Destroy(m_cantTouchParticleInstance.gameObject, 1.0f);
						}
						return false;
					}
					
					// The target's own position is stored rather than the raw touch point, and
					// reaching the required count makes the method report true.
					m_selectedPositions.Add(target.transform.position);
					
					// can use?
					if (m_selectedPositions.Count >= m_minTargetCount)
					{
						return true;
					}
				}
			}
		}
		return false;
	}
	
	public override bool DoAction(ControlPlayer player, string actionParams)
	{
		base.DoAction(player, actionParams);
		
		// GetMessage sends Vector3.ToString(), such as "(1.0, 2.0, 0.0)"; cutting the first and
		// last characters drops the parentheses, and the invariant culture reads the dots as
		// decimal points.
		string[] positions = actionParams.Substring(1,actionParams.Length-2).Split(',');
		Vector3 pos = new Vector3(float.Parse(positions[0], CultureInfo.InvariantCulture), 
			float.Parse(positions[1], CultureInfo.InvariantCulture), 
			float.Parse(positions[2], CultureInfo.InvariantCulture));
		
		ControlTarget target = null;
		Collider2D[] colliders = Physics2D.OverlapPointAll(pos);
		foreach(Collider2D col in colliders)
		{
			// get control target
			target = col.GetComponent<ControlTarget>();
			if (target)
			{
				List<ControlTarget> burnTargets = target.GetAllTargetsFromMyColor();
				
				CreateTouchFX(pos, Vector3.forward, m_touchParticlesHitTime, 2.0f);
				
				ManagerGame.instance.ExecDelayed(m_touchParticlesHitTime, delegate()
				{
					CameraMan.DoRumbleLF(50);
				});
				
				// Each target's delay grows with its depth: depth 0 bursts after 0.15 s and depth
				// 3 after 0.6 s, and m_timerToDie adds half a second, giving 0.65 s and 1.1 s.
				foreach (ControlTarget burnTarget in burnTargets)
				{
					// calculate time to destroy
					float time = (burnTarget.m_depth + 1) * 0.15f;
					
					// explode particles
					if (m_explodeParticles)
					{
						// lambda hack
						Vector3 particlePos = new Vector3(burnTarget.transform.position.x,
							burnTarget.transform.position.y, -0.5f);
						// Position and scale are read now, before Die, so the delayed delegate
						// works from captured values instead of the target's transform.
						Vector3 particleScale = burnTarget.transform.localScale;
						
						ManagerGame.instance.ExecDelayed(time, delegate()
						{
							ManagerSounds.Play ("Target break", 0.5f);
							GameObject particles = ManagerGame.InstantiateFX(m_explodeParticles).gameObject;
							particles.transform.position = particlePos;
							particles.transform.localScale = particleScale * 0.625f;
							Destroy (particles, 3.0f);			
						});
					}
					
					// kill it
					burnTarget.m_timerToDie = time + 0.5f;
					burnTarget.Die();
				}
				
				ResetAction();
				return true;
			}
		}
		return false;
	}
	
	public override string GetMessage()
	{
		string msg = m_selectedPositions.Count > 0 ? m_selectedPositions[0].ToString() : string.Empty;
		return msg;
	}

	// AI
	public override GameStateAI ApplyPowerAI(GameStateAI currStateAI, int tgtColorIndex)
	{
		// The index is cast straight to a GameColor; gems of that color, and any gem carrying the
		// Cycle item whatever its color, are cleared from the copied board.
		GameColor color = (GameColor)tgtColorIndex;
				
		BoardPossibility newPlaces = new BoardPossibility(currStateAI.m_currTable);
		
		// erase targets
		foreach (TargetPlaceAI place in newPlaces.m_boardPlaces)
		{
			if (place.m_gem != null)
			{
				if (place.m_gem.m_item == Item.Cycle || place.m_gem.m_color == color)
				{
					newPlaces.m_boardPlaces[place.m_index].m_gem = null;
				}
			}
		}
				
		// simulate fall using the table fall mode (if there is an override use that)
		BoardAIFallMode fallMode = ((ControlPlayerComputer)currStateAI.m_computer).m_ai.m_overrideFallMode == null ?
			BoardAIFallMode.NoItems :((ControlPlayerComputer)currStateAI.m_computer).m_ai.m_overrideFallMode.Value;
		
		// Gravity uses the AI's override fall mode when set and NoItems otherwise, though the
		// returned state is built with FullRespawn.
		TargetPlaceAI.SimulateTargetFall (newPlaces.m_boardPlaces, fallMode);
		
		// process power
		GameStateAI outState = new GameStateAI (currStateAI.m_computer, currStateAI.m_enemy, newPlaces, 
			currStateAI.m_isComputerTurn, BoardAIFallMode.FullRespawn,
			true, currStateAI.m_forceChain);
		
		return outState;
	}
	
	//DoPower
	public override IEnumerator CoProcessAI (GameStateAI currState, float difficulty, float powerScale, float minThreshold, float maxThreshold, ActionPower.ProcessDoneCallback callback)
	{
		m_chosenChain = currState.m_forceChain;
		
		// calculate for best attack move first - find the color that will give the best result after cycle
		float scoreAttack = 0;
		int choiceAttack = -1;
		float scoreProtect = 0;
		int choiceProtect = -1;
		TargetPlaceAIChain chosenChainAttack = null;
		TargetPlaceAIChain chosenChainProtect = null;
		
		// The attack pass asks CoChooseColor for the best color on the current state; if its
		// callback never runs, choiceAttack stays -1.
		Coroutine chooseProcessAttack = StartCoroutine (
										CoChooseColor (currState, difficulty, powerScale, minThreshold, maxThreshold, 
		(int index, TargetPlaceAIChain obligatoryChain, float resultScore) =>
		{
			chosenChainAttack = obligatoryChain;
			scoreAttack = resultScore;
			choiceAttack = index;
		},
		null)
		);

		yield return chooseProcessAttack;
		
		// The protect pass scores the same board as the opponent's turn with no forced chain.
		GameStateAI currStateOpponent = new GameStateAI (currState.m_computer, currState.m_enemy, currState.m_currTable,
			false, BoardAIFallMode.FullRespawn,
			true, null);

		int bestColorForComputer = (int)currState.m_shootPossibilities[currState.GetBestShotIndex()].m_lastChain.m_color;
		
		// One flag per regular color: the color of the computer's own best shot is flagged and
		// passed as the filter, and a color outside 0..2 leaves all three flags false.
		bool[] filterColor = new bool[3];
		
		if (bestColorForComputer < filterColor.Length && bestColorForComputer >= 0)
		{
			filterColor[bestColorForComputer] = true;	
		}
		
		Coroutine chooseProcessProtect = StartCoroutine (
			CoChooseColor (currStateOpponent, difficulty, powerScale, minThreshold, maxThreshold, 
		(int index, TargetPlaceAIChain obligatoryChain, float resultScore) =>
		{
				chosenChainProtect = obligatoryChain;
				scoreProtect = resultScore;
				choiceProtect = index;	
		},
			filterColor)
			); // protect the computer play

		yield return chooseProcessProtect;
		
		bool result = false;
		
		// Ties favour attack. The winning score is clamped to 0..1, and a touch position is only
		// chosen when that pass produced a color index.
		if (scoreAttack >= scoreProtect)
		{
			m_chosenChain = chosenChainAttack;
			m_scoreAI = Mathf.Max(0f, Mathf.Min(1f, scoreAttack));
			if (choiceAttack >=0)
			{
				result = ChooseTouchPositionInBoard(currState, choiceAttack);
			}	
		}
		else
		{
			m_chosenChain = chosenChainProtect;
			m_scoreAI = Mathf.Max(0f, Mathf.Min(1f, scoreProtect));
			if (choiceProtect >= 0)
			{
				result = ChooseTouchPositionInBoard(currState, choiceProtect);
			}
		}
		
		callback(result);
		yield break;
	}
}
