/*
 * Implements a magic power that cycles the board's colors. Any in-game touch is accepted as the
 * target point. DoAction plays a timed series of trail effects on random targets and has the board
 * cycle its colors at once. ApplyPowerAI reproduces the cycle on a copied board, and CoProcessAI
 * decides whether to use the power.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class PowerCycleBoardColors : ActionPowerColorFocus
{
	/////////////////////////////////////////////////
	// members
	/////////////////////////////////////////////////
	public int m_trailCount = 12;
	
	/////////////////////////////////////////////////
	// types
	/////////////////////////////////////////////////
	
	/////////////////////////////////////////////////
	// public overrides
	/////////////////////////////////////////////////
	public override PowerType GetPowerType()
	{
		return PowerType.CycleBoardColors;
	}
	
	public override Card GetCard()
	{
		return Card.Card2;
	}
	
	public override Elemental GetElement()
	{
		return Elemental.Magic;
	}

	public override bool CheckInput(ControlPlayerHuman player)
	{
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
	
		// GetMessage already trimmed the parentheses, so the whole string is split into the three
		// coordinates.
		string[] positions = actionParams.Substring(0,actionParams.Length).Split(',');
		Vector3 pos = new Vector3(float.Parse(positions[0], CultureInfo.InvariantCulture), 
			float.Parse(positions[1], CultureInfo.InvariantCulture), 
			float.Parse(positions[2], CultureInfo.InvariantCulture));
		
		// Trails start at 0.25 s and are 0.3 s apart, each followed 0.3 s later by its sound and
		// rumble; with 12 trails the last starts at 3.55 s and its sound plays at 3.85 s, long
		// after the board itself has been recolored below.
		float time = 0.25f;
		for (int i = 0; i < m_trailCount; i++)
		{
			// get random target
			int index = Random.Range(0, ControlTarget.m_allTargets.Count);
			
			// lambda hack
			Vector3 particlePos = ControlTarget.m_allTargets[index].transform.position;
						
			// trails
			ManagerGame.instance.ExecDelayed(time, delegate()
			{
				CreateTouchFX(particlePos, Vector3.forward, 0.3f, 3.0f, true);
			});
			
			ManagerGame.instance.ExecDelayed(time + 0.3f, delegate()
			{
				ManagerSounds.Play ("Cycle color");
				CameraMan.DoRumbleLF(50);
			});
			
			time += 0.3f;
		}
		
		// cycle
		ManagerGame.instance.m_board.CycleBoardColors ();
		ResetAction();
		return true;
	}
	
	public override string GetMessage()
	{
		string msg = m_selectedPositions.Count > 0 ? m_selectedPositions[0].ToString().Trim(new char[]{'(', ')'}) : string.Empty;
		return msg;
	}
	
	// AI
	public override GameStateAI ApplyPowerAI (GameStateAI currStateAI, int colorOffset)
	{
		BoardPossibility newPlaces = new BoardPossibility (currStateAI.m_currTable);
		
		// get the chains
		List<TargetPlaceAIChain> obtatinableChains = TargetPlaceAI.GetAllChains(newPlaces.m_boardPlaces, false);
		
		// cycle colors of all
		foreach (TargetPlaceAIChain chain in obtatinableChains)
		{
			// The modulo keeps the regular colours (Rainbow would index the scores' arrays of three). With
			// an offset of 2, colour 2 becomes (2+2)%3 = 1.
			chain.m_color = (GameColor)(((int)chain.m_color + colorOffset) % Gem.m_numRegularColorTypes);;
			
			// Only gems inside chains returned by GetAllChains are recolored, each to its chain's
			// new color, so the copied board matches the shifted chain colors.
			foreach (TargetPlaceAI place in chain.m_boardPlaces)
			{
				if (place.m_gem != null)
				{
					place.m_gem.m_color = chain.m_color;
				}
			}
			
		}
		
		// process power
		GameStateAI outState = new GameStateAI (currStateAI.m_computer, 
			currStateAI.m_enemy, 
			newPlaces, 
			currStateAI.m_isComputerTurn, BoardAIFallMode.FullRespawn,
			true, currStateAI.m_forceChain);
		
		return outState;
	}

	//DoPower
	public override IEnumerator CoProcessAI (GameStateAI currState, float difficulty, float powerScale, 
		float minThreshold, float maxThreshold, ActionPower.ProcessDoneCallback callback)
	{
		m_chosenChain = currState.m_forceChain;
		
		float score = 0;
		int choice = -1;
		
		// The callback keeps only the score and color index; the reported chain is ignored, so
		// m_chosenChain stays the forced chain set above.
		Coroutine chooseProcess = StartCoroutine (CoChooseColor (currState,difficulty, powerScale, minThreshold, maxThreshold, 
		(int index, TargetPlaceAIChain obligatoryChain, float resultScore) =>
		{
			score = resultScore;
			choice = index;
		}, null)
		);
		
		yield return chooseProcess;
		
		m_scoreAI = Mathf.Max(0f, Mathf.Min(1f, score));

		bool result = false;
		
		// When a color was found, Vector3.one becomes the selection, giving GetMessage a string
		// that DoAction can parse into three floats.
		if (choice >= 0)
		{
			// only way to simulate special coords here
			m_selectedPositions.Clear();
			m_selectedPositions.Add (Vector3.one);
			
			result = true;
		}
			
		callback (result);
		yield break;
	}
}
