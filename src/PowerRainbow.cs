using UnityEngine;
using System.Collections;
using System.Globalization;

/// <summary>
/// Power that puts a Rainbow item on the tapped gem, chosen by the AI when a rainbow improves the
/// next shot.
/// </summary>
public class PowerRainbow : ActionPowerChainFocus {

	public Transform m_cantTouchParticles;
	public Transform m_plumeParticlesFx;
	
	public override PowerType GetPowerType() {
		return PowerType.Rainbow;
	}
	
	public override Card GetCard() {
		return Card.Card5;
	}
	
	public override Elemental GetElement() {
		return Elemental.Magic;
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
		
		// actionParams is a bracketed Vector3 text: the first and last characters are dropped,
		// then the three numbers are split on commas.
		string [] paramsSplit = actionParams.Substring(1, actionParams.Length-2).Split(',');
		Vector3 pos = new Vector3 (float.Parse(paramsSplit[0], CultureInfo.InvariantCulture), float.Parse(paramsSplit[1], CultureInfo.InvariantCulture), float.Parse(paramsSplit[2], CultureInfo.InvariantCulture));
		
		ControlTarget target = null;
		Collider2D [] colliders = Physics2D.OverlapPointAll(pos);
		foreach (Collider2D c in colliders) {
			target = c.GetComponent<ControlTarget>();
			if ( target ) {

				// Start FX and Sound
				CreateTouchFX(pos, Vector3.forward, 0.75f);

				// Add an rainbow item
				target.SetItem(Item.Rainbow, 0.75f, false, false);
                // Position and scale are copied now, so the delayed plume uses them even if the
                // target moves or changes before 0.75 s.
                Vector3 targetPos = target.transform.position;
                Vector3 targetScale = target.transform.localScale;

				// The 0.75 s delay matches the touch effect and the SetItem timing, so the sound
				// and plume arrive together with the item.
				if ( m_plumeParticlesFx ) {
					ManagerGame.instance.ExecDelayed(0.75f, () => {
					    ManagerSounds.Play("Target add item", 0f, 1f, 0f, 1f, -1);

                        GameObject g = ManagerGame.InstantiateFX(m_plumeParticlesFx).gameObject;
                        g.transform.position = targetPos;
                        // The plume is drawn at 0.625 of the gem's scale and destroyed after 3 s.
                        g.transform.localScale = targetScale * 0.625f;
                        Destroy(g, 3);
					});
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
    /// On the copied board, only the first gem in the chain with no item, and not reached through a
    /// bomb, becomes a Rainbow; at most one gem changes.
    /// </summary>
    public override GameStateAI ApplyPowerAI( GameStateAI currStateAI, TargetPlaceAIChain chain ) {
        // Clone power var
        BoardPossibility newBoard = new BoardPossibility(currStateAI.m_currTable);

        // Apply the new item in the first target element ( must be the first on begin of list )
        foreach( TargetPlaceAI t in chain.m_boardPlaces) {
            if ( t.m_gem != null && t.m_gem.m_item == Item.None && !t.m_obtainedViaBomb) {
                newBoard.m_boardPlaces[t.m_index].m_gem.m_item = Item.Rainbow;
                break;
            }
        }
        // If the match was made before, just use the same match because the board cannot be cleaned yet!
        TargetPlaceAIChain matchChain = currStateAI.m_forceChain == null ? chain : currStateAI.m_forceChain;

        // Full respawn; the forced chain is kept when there is one, otherwise the shot chain
        // itself is the match.
        GameStateAI fakeResultAI = new GameStateAI(currStateAI.m_computer, currStateAI.m_enemy, newBoard, currStateAI.m_isComputerTurn, BoardAIFallMode.FullRespawn, true, matchChain);

        return fakeResultAI;
    }

    public override IEnumerator CoProcessAI( GameStateAI currState, float difficulty, float powerScale, float minThreshold, float maxThreshold, ActionPower.ProcessDoneCallback callback ) {

        if (currState.m_computer.m_score.IsAlive() == false) {
            yield break;
        }

        m_chosenChain = currState.m_forceChain;
        
        PlayerScore currentScore = currState.GetComputerScore();
        if (currentScore == null) {
            yield break;
        }
        
        if (currState.m_shootPossibilities.Count <= 0) {
            yield break;
        }
        // Judged on the computer's best shot as it stands on the current board.
        TargetPlaceAIChain chain = currState.m_shootPossibilities[currState.GetBestShotIndex()].m_lastChain;

        // Avoid making the power on the shoot already has this power
        bool prohibited = false;
        for (int i=0; i<chain.m_boardPlaces.Count; i++ ) {
            TargetPlaceAI t = chain.m_boardPlaces[i];
            if (t.m_gem != null && t.m_gem.m_item == Item.Rainbow) {
                prohibited = true;
                break;
            }
        }
        // A chain already holding a Rainbow gains nothing from a second one, so the power is
        // skipped.
        if (prohibited) {
            yield break;
        }

        // Here the power was not used on the shot BEFORE
        // Apply the power, but update following possibilities from the original GameState
        // This trick avoids asign the power quality from the fast shot made after this power action
        GameStateAI fakeResultAI = ApplyPowerAI( currState, chain );

        float evaluationScore = -1f;
        bool inPowerRange = false;
        
        // Compare the new score with the previous score:
        float comparation = currState.m_isComputerTurn ? fakeResultAI.GetComputerScore().IsBetterThan(currentScore, 3, true, 1f) :
                fakeResultAI.GetEnemyScore().IsBetterThan(currentScore, 3, true, 1f);
        if (comparation > 0) {
            //  positive bonus: multiplie 0 ~ 1    negative bonus: multiplie -1 ~ -0
            evaluationScore = currState.m_isComputerTurn ? comparation / powerScale : comparation * (-1f) / powerScale;
        }

        // Asign the fake resulted chain, but if the shot generates an better item that the original, then force it into the final result
        TargetPlaceAIChain nextShotChain = fakeResultAI.m_shootPossibilities[fakeResultAI.GetBestShotIndex()].m_lastChain;
        
        if (evaluationScore > 0) {
            m_scoreAI = evaluationScore;
            m_chosenChain = nextShotChain;
            
            // Check among the chain if the 2nd, 3rd or 4th jewel is made of an item, if yes choose this place... much efficient!
            for (int i = 0; i < nextShotChain.m_boardPlaces.Count; i++) {
                TargetPlaceAI t = nextShotChain.m_boardPlaces[i];
                // The tap goes on a gem in the next best chain that already carries the Rainbow,
                // so the live action lands where the simulated item was; with no such gem, the
                // callback reports false.
                if (t.CanBeTaken() && !t.m_obtainedViaBomb && t.m_gem != null && t.m_gem.m_item == Item.Rainbow) {
                    ControlTarget target = t.GetTargetInGame();
                    if ( target ) {
                        m_selectedPositions.Clear();
                        m_selectedPositions.Add(target.transform.position);
                        inPowerRange = true;
                        break;
                    }
                }
            }
        }
        
        callback(inPowerRange);
    }
    #endregion
}
