/*
 * Lets a player or the computer turn every target of a touched target's colour into smoke. Human
 * input and DoAction follow the same text round trip as the other single-touch powers. DoAction
 * calls TurnToSmoke on each same-coloured target, with no frozen check like the one in the freeze
 * powers. For the computer, ApplyPowerAI builds a hypothetical board where every place of one
 * colour is smoke, regenerating group data while in-game layers are temporarily overridden.
 * CoProcessAI lets CoChooseColor pick the colour, then chooses a touch position for it.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Globalization;

public class PowerSmokeColor : ActionPowerColorFocus {

	public Transform m_cantTouchParticles;
	/// <summary>
	/// Holds the chain CoChooseColor reports alongside the chosen colour; it is overwritten on each
	/// AI evaluation.
	/// </summary>
	private TargetPlaceAIChain m_obligatoryChain;

	public override PowerType GetPowerType() {
		return PowerType.Smoke;
	}
	
	public override Card GetCard() {
		return Card.Card5;
	}
	
	public override Elemental GetElement() {
		return Elemental.Fire;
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
		
		string [] paramsSplit = actionParams.Substring(1, actionParams.Length-2).Split(',');
		Vector3 pos = new Vector3 (float.Parse(paramsSplit[0], CultureInfo.InvariantCulture), float.Parse(paramsSplit[1], CultureInfo.InvariantCulture), float.Parse(paramsSplit[2], CultureInfo.InvariantCulture));
		
		ControlTarget target = null;
		Collider2D [] colliders = Physics2D.OverlapPointAll(pos);
		foreach (Collider2D c in colliders) {
			target = c.GetComponent<ControlTarget>();
			if ( target ) {
				
				CreateTouchFX(pos, Vector3.forward, m_touchParticlesHitTime);
				
				List<ControlTarget> chain = target.GetAllTargetsFromMyColor();
				foreach (ControlTarget t in chain) {
					// Smoke spreads faster than freeze, at 0.05 seconds per depth step after an
					// extra 0.05: with a hit time of 0.5, depth 0 starts at 0.55 and depth 4 at
					// 0.75.
					float delay = m_touchParticlesHitTime + 0.05f + t.m_depth * 0.05f;
					t.TurnToSmoke(player, ManagerGame.instance.m_playerTurnCounter, delay);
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
    public override GameStateAI ApplyPowerAI( GameStateAI currStateAI, int colorIndex ) {
        // Clone power var
        BoardPossibility newBoard = new BoardPossibility(currStateAI.m_currTable);

        // Places of the colour are found on the current table, and their m_index selects the
        // matching place in newBoard, so both boards must share the same indexing.
        List<TargetPlaceAI> allColorTargets = TargetPlaceAI.GetAllTargetPlaces(currStateAI.m_currTable.m_boardPlaces, (GameColor)colorIndex);

        // Each original layer is stored at the same position i so the loop after GenerateAngles
        // can restore it. The restore has to follow the regeneration so that GenerateAngles sees
        // the overridden layers.
        int[] oldMasks = new int[allColorTargets.Count];
        for (int i = 0; i < allColorTargets.Count; i++) {
            newBoard.m_boardPlaces[allColorTargets[i].m_index].m_isSmoke = true;

            // Force bombs to be in the now since the smoke is an editor gem type
            oldMasks[i] = newBoard.m_boardPlaces[allColorTargets[i].m_index].GetTargetInGame().gameObject.layer;
            newBoard.m_boardPlaces[allColorTargets[i].m_index].GetTargetInGame().gameObject.layer = 1;

        }

        // If some smokes were erased because of matches exploding around, the GemGroup must be updated, so generate the GemGroup again
        TargetPlaceGame.GenerateAngles(currStateAI.m_computer, newBoard.m_boardPlaces);

        for (int i = 0; i < oldMasks.Length; i++) {
            newBoard.m_boardPlaces[allColorTargets[i].m_index].GetTargetInGame().gameObject.layer = oldMasks[i];
        }


        // Keeps the current forced chain and uses full respawn, as the freeze colour power does.
        GameStateAI fakeResultAI = new GameStateAI(currStateAI.m_computer, currStateAI.m_enemy, newBoard, currStateAI.m_isComputerTurn, BoardAIFallMode.FullRespawn, true, currStateAI.m_forceChain);

        return fakeResultAI;
    }

    public override IEnumerator CoProcessAI( GameStateAI currState, float difficulty, float powerScale, float minThreshold, float maxThreshold, ActionPower.ProcessDoneCallback callback ) {
        
        m_chosenChain = currState.m_forceChain;

        float score = 0;
        int choice = -1;
        // Unlike the freeze colour power, this caller excludes no colours itself. The evaluation
        // starts from currState, and null is passed where an exclusion array would go.
        Coroutine chooseColorProcess = StartCoroutine(CoChooseColor(currState, difficulty, powerScale, minThreshold, maxThreshold,
            (int index, TargetPlaceAIChain obligatoryChain, float resultScore ) => {
                m_obligatoryChain = obligatoryChain;
                choice = index;
                score = resultScore;
            },
            null));
        yield return chooseColorProcess;

        // Clamped into 0..1; a choice of -1 leaves the result false, but callback is still
        // invoked.
        m_scoreAI = Mathf.Max(0f, Mathf.Min(1,score));

        bool result = false;
        if ( choice >= 0 ) {
            result = ChooseTouchPositionInBoard(currState, choice);
        }
        callback(result);
    }
    #endregion
}
