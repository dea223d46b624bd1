/*
 * Fire power that destroys a whole connected chain of targets. A human selects targets by touch
 * until m_minTargetCount positions are held; touching a target that refuses the power shows
 * particles instead. DoAction parses the "(x, y, z)" message, finds the touched target, and kills
 * its breadth-first chain with explosions delayed by depth. For the computer, ApplyPowerAI
 * simulates removing a chain and letting the board fall, and CoProcessAI tries every chain on the
 * board. CoProcessAI keeps chains that create a new best move and raise the computer's score
 * within the thresholds, then sets m_scoreAI, m_chosenChain and one touch position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Globalization;

public class PowerBurnChain : ActionPower {

    public Transform m_cantTouchParticles;
    public Transform m_explodeParticles;

    public override PowerType GetPowerType()
    {
        return PowerType.BurnChain;
    }

    public override Card GetCard()
    {
        return Card.Card3;
    }

    public override Elemental GetElement()
    {
        return Elemental.Fire;
    }

    public override bool CheckInput(ControlPlayerHuman player) {
        ControlTarget target = null;
        Vector3 pos;
        ControlPlayerHuman.TouchResult tRes = player.GetPlayerSingleTouch(out pos);
        // Touches count only while fewer than m_minTargetCount positions are selected.
        if (tRes == ControlPlayerHuman.TouchResult.InGame && m_minTargetCount - m_selectedPositions.Count > 0) {
            Collider2D[] cols = Physics2D.OverlapPointAll(pos);
            foreach (Collider2D col in cols) {
                target = col.GetComponent<ControlTarget>();
                if (target) {
                    if (!target.CanApplyPower(this.GetPowerType())) {
                        // Only one refusal effect exists at a time; once it is destroyed after one
                        // second, Unity's null check lets a new one spawn.
                        if (m_cantTouchParticles && m_cantTouchParticleInstance == null) {
                            m_cantTouchParticleInstance = ManagerGame.InstantiateFX(m_cantTouchParticles, pos + new Vector3(0, 0, -4.0f), Quaternion.LookRotation(Vector3.forward));
                            Destroy(m_cantTouchParticleInstance.gameObject, 1.0f);
                        }
                        
                        return false;
                    }
                    m_selectedPositions.Add(target.transform.position);
                    // With m_minTargetCount at 1, the first valid target finishes input.
                    if (m_selectedPositions.Count >= m_minTargetCount) {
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
        // Substring drops the first and last characters, the parentheses from Vector3.ToString, so
        // "(1.0, 2.0, 0.0)" becomes "1.0, 2.0, 0.0".
        string[] posSplit = actionParams.Substring(1, actionParams.Length - 2).Split(',');
        Vector3 pos = new Vector3(float.Parse(posSplit[0], CultureInfo.InvariantCulture), float.Parse(posSplit[1], CultureInfo.InvariantCulture), float.Parse(posSplit[2], CultureInfo.InvariantCulture));

        ControlTarget target = null;
        Collider2D[] cols = Physics2D.OverlapPointAll(pos);
        foreach (Collider2D col in cols) {
            target = col.GetComponent<ControlTarget>();
            if (target) {
                // The touched target and every target connected to it, in breadth-first order.
                List<ControlTarget> whole = target.GetBreadthFirstChain();

                CreateTouchFX(pos, Vector3.forward, m_touchParticlesHitTime, 2f);

                ManagerGame.instance.ExecDelayed(m_touchParticlesHitTime, delegate ()
                {
                    CameraMan.DoRumbleLF(50.0f);
                });
                
                foreach (ControlTarget t in whole) {
                    // Delay grows with chain depth: depth 0 explodes at 0.15s and depth 2 at
                    // 0.45s.
                    float timer = (t.m_depth + 1) * 0.15f;
                    if (m_explodeParticles) {
                        // Position and scale are copied into locals now, so the delayed explosion
                        // uses these values even if the target moves or is destroyed first.
                        Vector3 particlePos = new Vector3(t.transform.position.x, t.transform.position.y, -0.5f);
                        Vector3 particleScale = t.transform.localScale;
                        ManagerGame.instance.ExecDelayed(timer, delegate ()
                        {
                            ManagerSounds.Play("Target break", 0.5f, 1f, 0f, 1f);
                            GameObject instExplode = ManagerGame.InstantiateFX(m_explodeParticles).gameObject;
                            instExplode.transform.position = particlePos;
                            instExplode.transform.localScale = particleScale * 0.625f;
                            Destroy(instExplode, 3.0f);
                        });
                    }
                    // Each target's m_timerToDie is set half a second past its explosion before
                    // Die is called.
                    t.m_timerToDie = timer + 0.5f;

                    t.Die(null, false);
                }
                // Only the first collider with a ControlTarget is handled; false means nothing at
                // that point was a target.
                ResetAction();
                return true;
            }
        }

        return false;
    }

    public override string GetMessage()
    {
        string message = m_selectedPositions.Count > 0 ? m_selectedPositions[0].ToString() : string.Empty;
        return message;
    }

    public GameStateAI ApplyPowerAI(GameStateAI currStateAI, List<TargetPlaceAI> chain) {
        BoardPossibility state = new BoardPossibility(currStateAI.m_currTable);
        for (int i = 0; i < chain.Count; i++) {
            // Chain places are matched to the new board by their m_index.
            TargetPlaceAI place = state.m_boardPlaces[chain[i].m_index];
            // Places obtained via a bomb keep their gem when the chain is burned.
            if (!place.m_obtainedViaBomb) {
                place.m_gem = null;
            }
        }

		// m_computer must be a ControlPlayerComputer; NoRespawn is used unless its AI sets an
		// override fall mode.
		BoardAIFallMode fallMode = ((ControlPlayerComputer)currStateAI.m_computer).m_ai.m_overrideFallMode ?? BoardAIFallMode.NoRespawn;
        TargetPlaceAI.SimulateTargetFall(state.m_boardPlaces, fallMode);

        GameStateAI newStateAI = new GameStateAI(currStateAI.m_computer, currStateAI.m_enemy, state, currStateAI.m_isComputerTurn, BoardAIFallMode.FullRespawn, true, currStateAI.m_forceChain);
        return newStateAI;
    }

    public override IEnumerator CoProcessAI(GameStateAI currState, float difficulty, float powerScale, float minThreshold, float maxThreshold, ProcessDoneCallback callback)
	{
        // Stays the forced chain unless a candidate succeeds below.
        m_chosenChain = currState.m_forceChain;

		if (currState.m_shootPossibilities.Count <= 0) {
			yield break;
		}

        PlayerScore currComputerScore = currState.GetComputerScore();

		if (currComputerScore == null) {
			yield break;
		}

        List<BurnChainPossibility> chainPossibilities = new List<BurnChainPossibility>();

        List<TargetPlaceAIChain> allChains = TargetPlaceAI.GetAllChains(currState.m_currTable.m_boardPlaces, false);
        
		yield return null;
        // Each chain costs at least two frames because of the yields around its simulation.
        for (int i = 0; i < allChains.Count; i++) {
            TargetPlaceAIChain chain = allChains[i];
            GameStateAI chainState = this.ApplyPowerAI(currState, chain.m_boardPlaces);

			yield return null;
            if (chainState.m_shootPossibilities.Count <= 0) {
                continue;
            }

            TargetPlaceAIChain resultChain = chainState.m_shootPossibilities[chainState.GetBestShotIndex()].m_lastChain;
            // A burn is only worth it if its best follow-up move is not already available now.
            if (currState.MoveExistInState(resultChain)) {
                continue;
            }

            int chainDeltaScore = chainState.GetComputerScore().IsBetterThan(currComputerScore, 1, true, 1.0f);

            if (chainDeltaScore > 0) {
                // For example, a gain of 8 with powerScale 4 scores 2; it is kept only when it
                // lies between minThreshold and maxThreshold.
                float score = chainDeltaScore / (float)powerScale;

                if (score >= minThreshold && score <= maxThreshold) {
                    chainPossibilities.Add(new BurnChainPossibility(chain, resultChain, score));
                }
            }

			yield return null;
        }

        // Unlike the shared chooser helpers, this reports failure through callback(false).
        if (chainPossibilities.Count <= 0) {
            Console.Log("Power Burn Chain: Possibilities array is empty!");
            callback(false);
			yield break;
        }

        // Descending by score, so index 0 is the strongest burn.
        chainPossibilities.Sort(delegate(BurnChainPossibility a, BurnChainPossibility b) {
            if (b.m_resultChainScore > a.m_resultChainScore) {
                return 1;
            }
            if (b.m_resultChainScore < a.m_resultChainScore) {
                return -1;
            }
            return 0;
        } );

        int choice = 0;

        yield return null;
        if (chainPossibilities[choice].m_resultChainScore >= 0) {
            // The stored AI score is clamped to 0 to 1.
            this.m_scoreAI = Mathf.Max(0f, Mathf.Min(1f, chainPossibilities[choice].m_resultChainScore));
            List<Vector3> targetsGood = new List<Vector3>();
            // Same touch filter as ActionPowerChainFocus.ChooseTouchPositionInBoard: a gem, not a
            // Cycle item, CanBeTaken, not obtained via a bomb, and a live in-game target.
            foreach (TargetPlaceAI place in chainPossibilities[choice].m_selectedChain.m_boardPlaces)
            {
                if (place.m_gem != null && place.m_gem.m_item != Item.Cycle && place.CanBeTaken() && !place.m_obtainedViaBomb)
                {
                    ControlTarget targetInGame = place.GetTargetInGame();
                    if (targetInGame)
                    {
                        targetsGood.Add(targetInGame.transform.position);
                    }
                }
            }
            if (targetsGood.Count > 0)
            {
                m_selectedPositions.Clear();
                m_selectedPositions.Add(targetsGood[ComputerAI.m_randControlPlayerComputer.Next() % targetsGood.Count]);
                // The follow-up chain, not the burned one, becomes the chosen chain; with no
                // touchable place the coroutine ends without calling the callback.
                m_chosenChain = chainPossibilities[choice].m_resultChain;
                callback(true);
                yield break;
            }
        }
        
    }
    

    /// <summary>
    /// A chain to burn, the best chain after burning it, and that chain's scaled score.
    /// </summary>
    private struct BurnChainPossibility {
        public TargetPlaceAIChain m_selectedChain;
        public TargetPlaceAIChain m_resultChain;
        public float m_resultChainScore;

        public BurnChainPossibility(TargetPlaceAIChain selected, TargetPlaceAIChain result, float score) {
            this.m_selectedChain = selected;
            this.m_resultChain = result;
            this.m_resultChainScore = score;
        }
    }
}
