/*
 * Scores candidate chains for a chain-targeted power and reports the best one. CoChooseChain runs
 * each chain through the subclass's ApplyPowerAI simulation and measures the gain for the side
 * whose turn it is. It keeps chains whose scaled gain falls inside the thresholds, sorts them and
 * passes the top one to the callback. ChooseTouchPositionInBoard then turns a chosen chain into
 * one on-screen touch position in m_selectedPositions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One scored candidate: the chain the power is applied to, the best follow-up chain found in the
/// simulated state, and the scaled score used for ranking.
/// </summary>
internal struct ChainSelectPossibility
{
    public TargetPlaceAIChain m_selectedChain;
    public TargetPlaceAIChain m_obligatoryChain;
    public float m_score;

    public ChainSelectPossibility(TargetPlaceAIChain selected, TargetPlaceAIChain obligatory, float score)
    {
        this.m_selectedChain = selected;
        this.m_obligatoryChain = obligatory;
        this.m_score = score;
    }
}

public abstract class ActionPowerChainFocus : ActionPower {

    /// <summary>
    /// Receives the chain to apply the power to, the follow-up chain that should be played next,
    /// and that candidate's score.
    /// </summary>
    public delegate void ChooseChainCallback(TargetPlaceAIChain chainSelected, TargetPlaceAIChain obligatoryChain, float resultScore);

    /// <summary>
    /// Subclasses simulate their power on the chain and return the resulting AI state;
    /// CoChooseChain reads its m_shootPossibilities and scores.
    /// </summary>
    public abstract GameStateAI ApplyPowerAI(GameStateAI currStateAI, TargetPlaceAIChain chain);

    public IEnumerator CoChooseChain(List<TargetPlaceAIChain> chains, GameStateAI currState, float difficulty, float powerScale, float minThreshold, float maxThreshold, ChooseChainCallback callback)
	{
        // Baseline for the final gain measurement: the score of the side whose turn it is; a null
        // score ends the coroutine without calling the callback.
        PlayerScore currStateScore = currState.m_isComputerTurn ? currState.GetComputerScore() : currState.GetEnemyScore();

        if (currStateScore == null) {
            yield break;
        }

        List<ChainSelectPossibility> chainPossibilities = new List<ChainSelectPossibility>();
        for (int i = 0; i < chains.Count; i++) {
            // ApplyPowerAI gets the result of GetCopy, while chains[i] is what gets recorded as
            // the selected chain.
            TargetPlaceAIChain chain = chains[i].GetCopy();
            GameStateAI afterPowerState = this.ApplyPowerAI(currState, chain);

			// Pauses until the next frame when run as a Unity coroutine, so every simulated chain
			// costs at least two frames.
			yield return null;

            if (afterPowerState.m_shootPossibilities.Count <= 0) {
                continue;
            }

            int chainDeltaScore = 0;
            // Finds the simulated state's best move in the current state's move list; a negative
            // index leaves the delta at zero and the chain is dropped.
            int indexPlayed = currState.GetMoveIndex(afterPowerState.m_shootPossibilities[afterPowerState.GetBestShotIndex()].m_lastChain);
            if (indexPlayed >= 0) {
                BoardPossibility afterState = currState.GetMoveResult(indexPlayed);
                PlayerScore otherPlayer = currState.m_isComputerTurn ? afterState.m_computer.m_playerScore : afterState.m_enemy.m_playerScore;
                // Compares the result against the board's own outcome for that same move, so only
                // a gain caused by the power is counted; the baseline is the score of the side
                // whose turn it is.
                chainDeltaScore = currState.m_isComputerTurn ? afterPowerState.GetComputerScore().IsBetterThan(otherPlayer, 1, true, 1.0f) : afterPowerState.GetEnemyScore().IsBetterThan(otherPlayer, 1, true, 1.0f);

                // Only a positive result is measured again, this time against the current score; a
                // zero or negative one keeps the value from the comparison above.
                if (chainDeltaScore > 0) {
                    chainDeltaScore = currState.m_isComputerTurn ? afterPowerState.GetComputerScore().IsBetterThan(currStateScore, 1, true, 1.0f) : afterPowerState.GetEnemyScore().IsBetterThan(currStateScore, 1, true, 1.0f);
                }
            }

            // Keeps only deltas in the mover's favour: positive on the computer's turn, negative
            // on the opponent's.
            if ((currState.m_isComputerTurn && chainDeltaScore > 0) || (!currState.m_isComputerTurn && chainDeltaScore < 0)) {
                // Flips the sign on the opponent's turn so kept scores are positive; for example a
                // delta of -6 with powerScale 3 gives 6 / 3 = 2.
                float score = currState.m_isComputerTurn ? chainDeltaScore / powerScale : (chainDeltaScore * -1) / powerScale;
                if (score >= minThreshold && score <= maxThreshold) {
                    TargetPlaceAIChain bestChain = afterPowerState.m_shootPossibilities[afterPowerState.GetBestShotIndex()].m_lastChain;
                    chainPossibilities.Add(new ChainSelectPossibility(chains[i], bestChain, score));
                }
            }

			yield return null;
        }

        // With no candidates the callback is never called, so callers must cope with getting no
        // result.
        if (chainPossibilities.Count <= 0) {
            Console.Log("ChooseChain: Possibilities array is empty!");
            yield break;
        }

        // Sorts by descending score, so scores 0.4, 0.9, 0.6 become 0.9, 0.6, 0.4; List.Sort is
        // not stable, so tied entries may come out in any order.
        chainPossibilities.Sort(delegate(ChainSelectPossibility a, ChainSelectPossibility b) {
            if (b.m_score > a.m_score) {
                return 1;
            }
            if (b.m_score < a.m_score) {
                return -1;
            }
            return 0;
        } );

        // Index 0 is the top-scoring candidate after the sort.
        int choice = 0;
        ChainSelectPossibility chosenPossibility = chainPossibilities[choice];
        callback(chosenPossibility.m_selectedChain, chosenPossibility.m_obligatoryChain, chosenPossibility.m_score);
    }

    /// <summary>
    /// Picks one random touch point on a chain: only places with a gem that is not a Cycle item,
    /// that CanBeTaken and that were not obtained via a bomb, and whose in-game target exists. It
    /// returns false and leaves m_selectedPositions untouched when there is no such place.
    /// </summary>
    public bool ChooseTouchPositionInBoard(GameStateAI currState, TargetPlaceAIChain chain)
    {
        List<Vector3> targetsGood = new List<Vector3>();
        foreach (TargetPlaceAI place in chain.m_boardPlaces)
        {
            if (place.m_gem != null && place.m_gem.m_item != Item.Cycle && place.CanBeTaken() && !place.m_obtainedViaBomb)
            {
                ControlTarget targetInGame = place.GetTargetInGame();
                // Unity's object bool check also rejects targets that have been destroyed.
                if (targetInGame)
                {
                    targetsGood.Add(targetInGame.transform.position);
                }
            }
        }
        if (targetsGood.Count > 0)
        {
            // Clearing first leaves exactly one selected position.
            m_selectedPositions.Clear();
            m_selectedPositions.Add(targetsGood[ComputerAI.m_randControlPlayerComputer.Next() % targetsGood.Count]);
            return true;
        }
        return false;
    }

}
