/*
 * Lets a player or the computer freeze every target that shares the colour of a touched target.
 * Human input follows the same path as the chain freeze: CheckInput gathers positions and
 * GetMessage turns the first into text. DoAction parses that text and freezes each unfrozen target
 * returned by GetAllTargetsFromMyColor, with a depth-based delay. For the computer, CoProcessAI
 * looks one state ahead and rules out dead colours and the colour of its own best shot. It then
 * lets CoChooseColor pick among the rest and turns the chosen colour into a touch position.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class PowerFreezeColor : ActionPowerColorFocus {

	public Transform m_cantTouchParticles;
	
	public override PowerType GetPowerType() {
		return PowerType.FreezeColor;
	}
	
	public override Card GetCard() {
		return Card.Card1;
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
		
		// Strips the surrounding parentheses from the GetMessage text and parses x, y and z with
		// the invariant culture.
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
				
				List<ControlTarget> chain = target.GetAllTargetsFromMyColor();
				foreach (ControlTarget t in chain) {
					if ( !t.IsFrozen() ) {
						// Uses the same stagger as the chain freeze: a target with m_depth 2
						// freezes 0.2 seconds after the touch effect lands.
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
    /// Marks as frozen every place whose gem has the chosen colour, and also every place holding a
    /// Cycle item whatever its colour. colorIndex is cast straight to GameColor, so it must be a
    /// valid colour value.
    /// </summary>
    public override GameStateAI ApplyPowerAI( GameStateAI currStateAI, int colorIndex ) {
        GameColor colorChosen = (GameColor)colorIndex;

        // Clone power var
        BoardPossibility newBoard = new BoardPossibility(currStateAI.m_currTable);
        foreach( TargetPlaceAI t in newBoard.m_boardPlaces) {
            if ( t.m_gem != null && ( t.m_gem.m_item == Item.Cycle || t.m_gem.m_color == colorChosen )) {
                t.m_isFrozen = true;
            }
        }
        
        GameStateAI fakeResultAI = new GameStateAI(currStateAI.m_computer, currStateAI.m_enemy, newBoard, currStateAI.m_isComputerTurn, BoardAIFallMode.FullRespawn, true, currStateAI.m_forceChain);

        return fakeResultAI;
    }

    public override IEnumerator CoProcessAI( GameStateAI currState, float difficulty, float powerScale, float minThreshold, float maxThreshold, ActionPower.ProcessDoneCallback callback ) {

        m_chosenChain = currState.m_forceChain;

        if ( currState.m_computer.m_score.IsAlive() == false ) {
            yield break;
        }

        // The look-ahead state comes from GetNextBestState; when it returns null there is nothing
        // to evaluate.
        GameStateAI nextState = currState.GetNextBestState(true, BoardAIFallMode.FullRespawn);
        if (nextState == null) {
            yield break;
        }

        bool[] disconsiderColors;
        // GetDeadColors fills disconsiderColors, which is indexed by colour value, so
        // forbiddenColor must fall within its length.
        currState.m_computer.m_score.GetDeadColors(out disconsiderColors, false);

        // If the original best shoot its the ice color, force the power to use another color!
        int forbiddenColor = (int)currState.m_shootPossibilities[currState.GetBestShotIndex()].m_lastChain.m_color;
        // If the colour of the computer's own best shot were frozen, that shot would be blocked,
        // so the colour is banned here. This reads the chain of the shot nextState follows.
        disconsiderColors[forbiddenColor] = true;

        float score = 0;
        int choice = -1;
        // CoChooseColor runs as a nested coroutine, and the lambda copies its chosen index and
        // score into locals. Yielding the Coroutine waits for it to finish before those locals are
        // read.
        Coroutine chooseColorProcess = StartCoroutine(CoChooseColor(nextState, difficulty, powerScale, minThreshold, maxThreshold,
            (int index, TargetPlaceAIChain obligatoryChain, float resultScore ) => {
                choice = index;
                score = resultScore;
            }, disconsiderColors));

        yield return chooseColorProcess;

        // Clamps the chooser's score into 0..1, so 1.4 becomes 1 and -0.2 becomes 0.
        m_scoreAI = Mathf.Max(0f, Mathf.Min(1,score));

        bool result = false;
        // A choice of -1 means no colour was picked. The touch position is searched on currState
        // rather than nextState, and callback receives the outcome either way.
        if ( choice >= 0 ) {
            result = ChooseTouchPositionInBoard(currState, choice);
        }
        callback(result);
    }
    #endregion
}
