/*
 * Lets a player or the computer freeze a connected chain of board targets. For a human, CheckInput
 * collects touched target positions until m_minTargetCount is reached and GetMessage turns the
 * first one into text. DoAction parses that text back, finds the target at that point and freezes
 * each unfrozen member of its breadth-first chain with a staggered delay. For the computer,
 * CoProcessAI simulates the opponent's next turn and freezes the chain the opponent would play
 * through ApplyPowerAI. It keeps the power only when that does not improve the opponent's score,
 * then picks a random place in that chain as the touch position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class PowerFreezeChain : ActionPowerChainFocus {

	public Transform m_cantTouchParticles;
	
	public override PowerType GetPowerType() {
		return PowerType.FreezeChain;
	}
	
	public override Card GetCard() {
		return Card.Card4;
	}
	
	public override Elemental GetElement() {
		return Elemental.Ice;
	}
	
	public override bool CheckInput (ControlPlayerHuman player) {
		ControlTarget target = null;
		Vector3 touchPos;
		ControlPlayerHuman.TouchResult touchResult = player.GetPlayerSingleTouch(out touchPos);
		if ( touchResult == ControlPlayerHuman.TouchResult.InGame) {
			if ( m_minTargetCount - m_selectedPositions.Count >  0 ) {
				Collider2D [] colliders = Physics2D.OverlapPointAll(touchPos);
				foreach (Collider2D c in colliders) {
					target = c.GetComponent<ControlTarget>();
					if ( target ) {
						if ( !target.CanApplyPower(GetPowerType()) ) {
							// The null check keeps only one rejection effect alive at a time; once
							// it is destroyed after one second, another rejected touch can spawn a
							// new one.
							if ( m_cantTouchParticles && m_cantTouchParticleInstance == null ) {
								m_cantTouchParticleInstance = ManagerGame.InstantiateFX(m_cantTouchParticles, touchPos + new Vector3(0,0,-4), Quaternion.LookRotation(Vector3.forward) );
								Destroy(m_cantTouchParticleInstance.gameObject, 1);
							}
							return false;
						}
						
						m_selectedPositions.Add( target.transform.position );
						
						if ( m_selectedPositions.Count >= m_minTargetCount) {
							return true;
						}
					}
				}
			}
		}
		return false;
	}
	
	public override bool DoAction( ControlPlayer player, string actionParams ) {
		base.DoAction( player, actionParams );
		
		// actionParams is the text made by GetMessage from a Vector3. Dropping the first and last
		// character removes the parentheses, and the invariant culture keeps the decimal separator
		// independent of device locale.
		string [] paramsSplit = actionParams.Substring(1, actionParams.Length-2).Split(',');
		Vector3 pos = new Vector3 (float.Parse(paramsSplit[0], CultureInfo.InvariantCulture), float.Parse(paramsSplit[1], CultureInfo.InvariantCulture), float.Parse(paramsSplit[2], CultureInfo.InvariantCulture));
		
		ControlTarget target = null;
		Collider2D [] colliders = Physics2D.OverlapPointAll(pos);
		foreach (Collider2D c in colliders) {
			target = c.GetComponent<ControlTarget>();
			if ( target ) {
				
				CreateTouchFX(pos, Vector3.forward, m_touchParticlesHitTime);
				ManagerGame.instance.ExecDelayed(m_touchParticlesHitTime, () => {
					CameraMan.DoRumbleHF(100);
				});
				
				List<ControlTarget> chain = target.GetBreadthFirstChain(false);
				foreach (ControlTarget t in chain) {
					if ( !t.IsFrozen() ) {
						// Targets further from the touched one freeze later, giving a ripple: with
						// a hit time of 0.5, a target whose m_depth is 3 freezes after 0.5 + 0.3 =
						// 0.8 seconds.
						float delay = m_touchParticlesHitTime + t.m_depth * 0.1f;
						t.FreezeTarget(player, ManagerGame.instance.m_playerTurnCounter, delay);
					}
				}
				
				ResetAction();
				return true;
			}
		}
		
		return false;
	}
	
	public override string GetMessage () {
		string sPositions = m_selectedPositions.Count > 0 ? m_selectedPositions[0].ToString() : string.Empty;
		return sPositions;
	}

    #region AI
    /// <summary>
    /// Builds a hypothetical state where every chain place holding a gem, except places reached
    /// through a bomb, is frozen; places are looked up in newBoard by m_index rather than changed
    /// through the chain's own entries.
    /// </summary>
    public override GameStateAI ApplyPowerAI( GameStateAI currStateAI, TargetPlaceAIChain chain ) {

        // Clone power var
        BoardPossibility newBoard = new BoardPossibility(currStateAI.m_currTable);
        foreach (TargetPlaceAI t in chain.m_boardPlaces) {
            if (t.m_gem != null && !t.m_obtainedViaBomb) {
                newBoard.m_boardPlaces[t.m_index].m_isFrozen = true;
            }
        }

        GameStateAI fakeResultAI = new GameStateAI(currStateAI.m_computer, currStateAI.m_enemy, newBoard, currStateAI.m_isComputerTurn, BoardAIFallMode.NoRespawn, true, currStateAI.m_forceChain);

        return fakeResultAI;
    }

    public override IEnumerator CoProcessAI(GameStateAI currState, float difficulty, float powerScale, float minThreshold, float maxThreshold, ActionPower.ProcessDoneCallback callback) {

        m_chosenChain = currState.m_forceChain;

        if (currState.m_computer.m_score.IsAlive() == false) {
            yield break;
        }

        if (currState.m_shootPossibilities.Count <= 0) {
            yield break;
        }

        // Passing false for the computer's turn makes this state's shot possibilities the
        // opponent's, with full respawn and no forced chain.
        GameStateAI nextState = new GameStateAI(currState.m_computer, currState.m_enemy, currState.m_currTable, false, BoardAIFallMode.FullRespawn, true, null);
        if (nextState.m_shootPossibilities.Count <= 0) {
            yield break;
        }
        TargetPlaceAIChain chain = nextState.GetMoveResult(0).m_lastChain;
        // If the opponent's first chain equals the chain of the current state's first result, the
        // opponent's second result is used instead; with only one result the power is abandoned.
        TargetPlaceAIChain lastChain = currState.GetMoveResult(0).m_lastChain;
        
        // Try to find different targets
        if (lastChain.IsEquals(chain)) {
            if (nextState.GetMoveResultCount() > 1) {
                chain = nextState.GetMoveResult(1).m_lastChain;
            } else {
                yield break;
            }
        }

        // Apply the power, but update following possibilities from the original GameState
        // This trick avoids asign the power quality from the fast shot made after this power action
        GameStateAI fakeResultAI = ApplyPowerAI(nextState, chain);

        if (fakeResultAI.m_shootPossibilities.Count <= 0) {
            yield break;
        }

        PlayerScore newScore = fakeResultAI.m_shootPossibilities[0].m_enemy.m_playerScore;
        PlayerScore originalScore = nextState.m_shootPossibilities[0].m_enemy.m_playerScore;


        int powerBetterScore = newScore.IsBetterThan(originalScore, 1, true, 1f);

        // A result of zero or below means freezing did not improve the opponent's outcome. The
        // result is negated, divided by powerScale and capped at 1: -3 with powerScale 6 gives
        // 0.5, so m_scoreAI becomes 0.2 + 0.5 * 0.8 = 0.6, while a result of 0 still yields 0.2.
        if (powerBetterScore <= 0) {
            float powerEvaluation = Mathf.Min(1f, powerBetterScore / powerScale * (-1));

            List<Vector3> items = new List<Vector3>();
            foreach (TargetPlaceAI t in chain.m_boardPlaces) {
                // Cycle items, places that cannot be taken, bomb-reached places and places with no
                // in-game target are not offered as touch positions.
                if (t.m_gem != null && t.m_gem.m_item != Item.Cycle && t.CanBeTaken() && !t.m_obtainedViaBomb) {
                    ControlTarget target = t.GetTargetInGame();
                    if (target) {
                        items.Add(target.transform.position);
                    }
                }
            }

            if (items.Count <= 0) {
                yield break;
            }

            m_selectedPositions.Clear();

            // Select a random item
            m_selectedPositions.Add(items[ComputerAI.m_randControlPlayerComputer.Next() % items.Count]);

            m_scoreAI = Mathf.Min(1f, Mathf.Max(0f, 0.2f + powerEvaluation * 0.8f));
            callback(true);
            yield break;
        }
    }
    #endregion

}
