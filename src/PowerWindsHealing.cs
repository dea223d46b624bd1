using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Ice power that turns the chain reached from one touched board place into holy water, with a
/// matching simulation step for the computer opponent.
/// </summary>
public class PowerWindsHealing : ActionPowerChainFocus
{
    public Transform m_cantTouchParticles;

    public override PowerType GetPowerType()
    {
        return PowerType.WindsHealing;
    }

	#region Database
	public override Card GetCard()
	{
		return Card.Card3;
	}

	public override Elemental GetElement()
	{
		return Elemental.Ice;
	}
	#endregion
	
    public override bool CheckInput(ControlPlayerHuman player)
    {
        // Check if player is touching a board place
        ControlTarget selectedPlace = null;
        Vector3 position;
        ControlPlayerHuman.TouchResult touchResult = player.GetPlayerSingleTouch(out position);
        // Touches are only collected while fewer places than m_minTargetCount are selected, so a
        // full selection ignores further input.
        if (touchResult == ControlPlayerHuman.TouchResult.InGame && m_minTargetCount - m_selectedPositions.Count > 0)
        {
            Collider2D[] hits = Physics2D.OverlapPointAll(position);
            foreach (var hit in hits)
            {
                selectedPlace = hit.GetComponent<ControlTarget>();
                if (selectedPlace)
                {
                    // A place that refuses this power ends the whole check, and the rejected
                    // position is not stored.
                    if (!selectedPlace.CanApplyPower(GetPowerType()))
                    {
                        // Instantiate can't touch anything touching
                        if (m_cantTouchParticles && m_cantTouchParticleInstance == null)
                        {
                            // The effect is pushed 4 units toward the camera so it draws over the
                            // board, and only one instance exists until it is destroyed after 1
                            // second.
                            m_cantTouchParticleInstance = ManagerGame.InstantiateFX(m_cantTouchParticles, position + (Vector3.back * 4), Quaternion.LookRotation(Vector3.forward));
							UnityEngine.Object.Destroy(m_cantTouchParticleInstance.gameObject, 1);
                        }
                        return false;
                    }

                    m_selectedPositions.Add(selectedPlace.transform.position);

					// Check if enough places were touched
					if(m_selectedPositions.Count >= m_minTargetCount)
					{
						return true;
					}
                }
            }
        }
        return false;
    }

	// Do winds magic and heals board place
	public override bool DoAction(ControlPlayer player, string actionParams)
	{
		base.DoAction(player, actionParams);
			
		// Expects a vector string wrapped in one bracket at each end, such as "(1.0, 2.0, 0.0)".
		// Removing the first and last character leaves three comma-separated floats, and any other
		// shape throws here.
		string[] split = actionParams.Substring(1, actionParams.Length - 2).Split(new char[] {','});
		Vector3 position = new Vector3(float.Parse(split[0], CultureInfo.InvariantCulture), float.Parse(split[1], CultureInfo.InvariantCulture), float.Parse(split[2], CultureInfo.InvariantCulture));
		ControlTarget selectedPlace = null;

		// Get all objects at that selection point
		Collider2D[] hits = Physics2D.OverlapPointAll(position);
		foreach (var hit in hits)
		{
			selectedPlace = hit.GetComponent<ControlTarget>();
			if (selectedPlace)
			{
				// Get board chain
				List<ControlTarget> chain = selectedPlace.GetBreadthFirstChain();
					
				float particlesDelay = 0f;

				// Wind slicer
				CreateTouchFX(position, Vector3.forward, 0.75f, 2f);
				ManagerGame.instance.ExecDelayed(0.75f, delegate() { CameraMan.DoRumbleLF(50); });
					
				foreach (var place in chain)
				{
					// Launch particles
					const float particlesDelayOffset = 0.15f;
					const float particlesMinDelay = 0.0f;
					// Deeper places start later, e.g. depth 2 gives (2 + 1) * 0.15 = 0.45 s, and
					// the conversion runs 0.7 s after that.
					particlesDelay = (place.m_depth + 1) * particlesDelayOffset + particlesMinDelay;

					Vector3 holyWaterWorldPos = new Vector3(place.transform.position.x, place.transform.position.y, -0.5f);
					Vector3 originalScale = place.transform.localScale;
					place.TurnToHolyWater(player, particlesDelay + 0.7f);
				}

				// Clears the selection only after a chain was found, so a miss keeps the earlier
				// state.
				ResetAction();
				return true;
			}
		}
		return false;
	}

    public override string GetMessage()
    {
        // Only the first selected position is sent, and DoAction rebuilds the chain from that one
        // point.
        string msg = (m_selectedPositions.Count > 0 ? m_selectedPositions[0].ToString() : string.Empty);
        return msg;
    }

	public override GameStateAI ApplyPowerAI(GameStateAI currStateAI, TargetPlaceAIChain chain)
    {
        // REPLICATED FROM ACTION - MUST BE KEPT IN SYNC

        // Copy table
        BoardPossibility newTable = new BoardPossibility(currStateAI.m_currTable);
		
	    // Apply holy water on those places
        foreach(TargetPlaceAI place in chain.m_boardPlaces)
        {
            // Places obtained via a bomb are left unchanged.
            if(!newTable.m_boardPlaces[place.m_index].m_obtainedViaBomb)
            {
                newTable.m_boardPlaces[place.m_index].m_isHolyWater = true;
            }
        }

		// If current effect chain available and is different from the ones in destroyed board places (should only happen when we are running AI simulation after first effect presenting)
		TargetPlaceAIChain forceChain = (currStateAI.m_forceChain == null) ? chain : currStateAI.m_forceChain;

        // A forced chain is passed on so later simulation steps reuse the same chain.
        GameStateAI newState = new GameStateAI(currStateAI.m_computer, currStateAI.m_enemy, newTable, currStateAI.m_isComputerTurn, BoardAIFallMode.FullRespawn, true, forceChain);
        return newState;
    }

    public override IEnumerator CoProcessAI(GameStateAI currState, float difficulty, float powerScale, float minThreshold, float maxThreshold, ProcessDoneCallback callback)
    {
        if (currState.m_computer.m_score.IsAlive() == false)
            yield break;

        m_chosenChain = null;
        PlayerScore currComputerScore = currState.GetComputerScore();
        if (currComputerScore == null)
            yield break;

        int[] colorsScore = currComputerScore.GetVisualScore();
        // With no visual score at all the AI skips this power and never calls the callback.
        if (colorsScore.Sum() <= 0)
            yield break;

        bool result = false;

		// Already selected chain (might happen AI is doing an antecipation simulation, so continue from already selected chain)
		List<TargetPlaceAIChain> obtainableChains;
		if(currState.m_forceChain == null)
		{
			// Get all board chains
			obtainableChains = TargetPlaceAI.GetAllChains(currState.m_currTable.m_boardPlaces,null, true);
		}
		else
		{
			obtainableChains = new List<TargetPlaceAIChain>();
			obtainableChains.Add(currState.m_forceChain);
		}
		
        // Yields a frame after the chain search, which can be costly, so the work is spread over
        // frames.
        yield return null;

		// Choose which chain to use
		TargetPlaceAIChain selectedChain = null;
		Coroutine chooseChainProcess = StartCoroutine(CoChooseChain(obtainableChains, currState, difficulty, powerScale, minThreshold, maxThreshold, delegate(TargetPlaceAIChain selection, TargetPlaceAIChain obligatory, float score)
		{
			selectedChain = selection;
			// The kept chain is the obligatory one, not the selection, unless a forced chain
			// exists.
			m_chosenChain = (currState.m_forceChain == null) ? obligatory : currState.m_forceChain; // If there is a forced chain (means we are processing a future simulation), return it as selection
			m_scoreAI = score;
		}));
		yield return chooseChainProcess;

        if (m_chosenChain != null)
        {

            // Chain single board place to touch
            result = ChooseTouchPositionInBoard(currState, selectedChain);
        }
		
        callback(result);
        yield break;
    }
}
