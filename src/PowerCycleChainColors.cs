/*
 * Implements a magic power that turns a chain of connected targets into Cycle items. A human touch
 * is checked and stored as with the other targeted powers. DoAction parses the position back,
 * takes the breadth-first chain from the target found there, and marks each member with staggered
 * effects. For the AI, ApplyPowerAI applies the change to a copied board. CoProcessAI then picks a
 * chain through CoChooseChain and a touch position on it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

public class PowerCycleChainColors : ActionPowerChainFocus
{
	/////////////////////////////////////////////////
	// members
	/////////////////////////////////////////////////
	public Transform m_plumeFXPrefab;
	public Transform m_cantTouchParticles;

	/////////////////////////////////////////////////
	// types
	/////////////////////////////////////////////////
	
	/////////////////////////////////////////////////
	// public overrides
	/////////////////////////////////////////////////
	public override PowerType GetPowerType()
	{
		return PowerType.CycleChainColors;
	}
	
	public override Card GetCard()
	{
		return Card.Card1;
	}

	public override Elemental GetElement()
	{
		return Elemental.Magic;
	}

	public override bool CheckInput(ControlPlayerHuman player)
	{
		ControlTarget target = null;
		Vector3 touchPos;
		ControlPlayerHuman.TouchResult result = player.GetPlayerSingleTouch(out touchPos);
		// Positions are only collected while fewer than m_minTargetCount are selected; reaching
		// the count makes the method return true.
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
							// A new refusal effect only appears once the previous one is gone, a
							// second after it spawned.
							m_cantTouchParticleInstance = ManagerGame.InstantiateFX(m_cantTouchParticles,
								touchPos + new Vector3(0.0f, 0.0f, -4.0f),
								Quaternion.LookRotation(Vector3.forward));
							Destroy(m_cantTouchParticleInstance.gameObject, 1.0f);
						}
						return false;
					}
					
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
		
		// The string keeps the parentheses from Vector3.ToString, so the first and last characters
		// are cut before splitting on commas.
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
				List<ControlTarget> chainTargets = target.GetBreadthFirstChain();
				// Each member is handled 0.25 s after the previous one: the first shows its radar
				// effect at 0.5 s and gets the Cycle item and plume at 1.0 s, the second at 0.75 s
				// and 1.25 s.
				float time = 0.5f;
				
				foreach (ControlTarget chainTarget in chainTargets)
				{
					// item cycle
					chainTarget.SetItem(Item.Cycle, time + 0.5f);
					
					// lambda hack
					Vector3 tgtPos = chainTarget.transform.position;
					// Position and scale are copied now so the delayed delegates use these values
					// rather than reading the transform later.
					Vector3 tgtScale = chainTarget.transform.localScale;
					
					// display radar effect
					ManagerGame.instance.ExecDelayed(time, delegate()
					{
						CreateTouchFX(tgtPos, Vector3.forward, 0.5f, 3.0f, true);
					});

					if (m_plumeFXPrefab)
					{	
						ManagerGame.instance.ExecDelayed(time + 0.5f, delegate()
						{
							ManagerSounds.Play ("Target add item");
							GameObject plumeFX = ManagerGame.InstantiateFX(m_plumeFXPrefab).gameObject;
							plumeFX.transform.position = tgtPos;
							plumeFX.transform.localScale = tgtScale * 0.625f;
							Destroy (plumeFX, 3.0f);
						});
					}
					
					time += 0.25f;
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
	public override GameStateAI ApplyPowerAI (GameStateAI currStateAI, TargetPlaceAIChain chain)
	{
		BoardPossibility newPlaces = new BoardPossibility(currStateAI.m_currTable);

		// cycle items
		foreach (TargetPlaceAI place in chain.m_boardPlaces)
		{
			// Places obtained via a bomb are left untouched. Both the copied board and the passed
			// chain's own gems get the Cycle item and a Null color, so the chain object agrees
			// with the new board.
			if (newPlaces.m_boardPlaces[place.m_index].m_gem != null && 
				!newPlaces.m_boardPlaces[place.m_index].m_obtainedViaBomb)
			{
				newPlaces.m_boardPlaces[place.m_index].m_gem.m_item = Item.Cycle;
				newPlaces.m_boardPlaces[place.m_index].m_gem.m_color = GameColor.Null;
							
				place.m_gem.m_item = Item.Cycle;
				place.m_gem.m_color = GameColor.Null;
			}
		}
		
		// A forced chain in the incoming state is kept; otherwise the cycled chain is passed on as
		// the new state's chain.
		TargetPlaceAIChain chainForAI = currStateAI.m_forceChain == null ? chain : currStateAI.m_forceChain;
		
		// process power
		GameStateAI outState = new GameStateAI (currStateAI.m_computer, 
			currStateAI.m_enemy, 
			newPlaces, 
			currStateAI.m_isComputerTurn, BoardAIFallMode.FullRespawn,
			true, chainForAI);
		
		return outState;
	}

	//DoPower
	public override IEnumerator CoProcessAI (GameStateAI currState, float difficulty, float powerScale, float minThreshold, float maxThreshold, ActionPower.ProcessDoneCallback callback)
	{
		m_chosenChain = currState.m_forceChain;
		
		// do nothing if zero points
		PlayerScore currComputerScore = currState.GetComputerScore();
		if (currComputerScore == null)
			yield break;
		
		int[] colorsScore = currComputerScore.GetVisualScore();
		// The power is not used when the computer's visual score totals zero or less.
		if (colorsScore.Sum() <= 0)
			yield break;
		
		bool result = false;
		List<TargetPlaceAIChain> obtatinableChains = TargetPlaceAI.GetAllChains(currState.m_currTable.m_boardPlaces, null, false);
		// Yielding here puts the chain search and the selection in separate frames.
		yield return null;
		
		TargetPlaceAIChain selectedChain = null;

		Coroutine chooseProcess = StartCoroutine (
									CoChooseChain(obtatinableChains, currState, difficulty, powerScale, minThreshold, maxThreshold, 
			(TargetPlaceAIChain selection, TargetPlaceAIChain obligatory, float score) =>
		{
			selectedChain = selection;
			// A forced chain, when present, takes priority over the obligatory chain CoChooseChain
			// reports.
			m_chosenChain = currState.m_forceChain == null ? obligatory : currState.m_forceChain;
			m_scoreAI = score;
		}));

		yield return chooseProcess;
		
		// Without a selected chain, result stays false and the callback reports failure.
		if (selectedChain != null)
		{
			result = ChooseTouchPositionInBoard(currState, selectedChain);
		}
		
		
		callback (result);
		yield break;
	}
}
