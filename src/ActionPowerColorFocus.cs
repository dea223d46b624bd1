/*
 * Scores the three gem colors for a color-targeted power and reports the best one. CoChooseColor
 * simulates the power once per color with the subclass's ApplyPowerAI and measures the resulting
 * score change for the side to move. It keeps colors whose scaled gain fits the thresholds and
 * calls the callback with the top color and its best follow-up chain. ChooseTouchPositionInBoard
 * then places one random touch on a board gem of that color.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class ActionPowerColorFocus : ActionPower
{
    public delegate void ChooseColorCallback(int colorIndex, TargetPlaceAIChain obligatoryChain, float score);

    public abstract GameStateAI ApplyPowerAI(GameStateAI currStateAI, int colorIndex);

    /// <summary>
    /// disconsiderColors, when given, needs an entry for each color index 0 to 2; true entries are
    /// skipped. With no candidates the callback is not called.
    /// </summary>
    public IEnumerator CoChooseColor(GameStateAI currState, float difficulty, float powerScale, float minThreshold, float maxThreshold, ChooseColorCallback callback, bool[] disconsiderColors = null)
	{
        PlayerScore currStateScore = currState.m_isComputerTurn ? currState.GetComputerScore() : currState.GetEnemyScore();

        if (currStateScore == null) {
            yield break;
        }

        List<ColorSelectPossibility> colorPossibilities = new List<ColorSelectPossibility>();
        for (int i = 0; i < 3; i++) {
            if (disconsiderColors != null && disconsiderColors [i]) {
                continue;
            }
            // The simulation runs before the yield, so a color with no resulting shots is dropped
            // without waiting a frame.
            GameStateAI state = this.ApplyPowerAI(currState, i);
            if (state.m_shootPossibilities.Count <= 0) {
                continue;
            }
			yield return null;
            TargetPlaceAIChain afterPowerBestChain = state.m_shootPossibilities[state.GetBestShotIndex()].m_lastChain;

			// For the smoke and burn color powers, a color is dropped when its best follow-up move
			// already exists in the current state, so only colors that create a new move remain.
			if ((this is PowerSmokeColor || this is PowerBurnColor) && currState.MoveExistInState(afterPowerBestChain)) {
                continue;
            }

            // The gain is measured directly against the current score, with no comparison against
            // the board's own outcome for the move.
            int deltaScore = currState.m_isComputerTurn ? state.GetComputerScore().IsBetterThan(currStateScore, 1, true, 1.0f) : state.GetEnemyScore().IsBetterThan(currStateScore, 1, true, 1.0f);
            if ((currState.m_isComputerTurn && deltaScore > 0) || (!currState.m_isComputerTurn && deltaScore < 0)) {
                // Same sign handling as the chain version: deltas against the opponent are
                // negated, so a delta of -4 with powerScale 2 scores 2.
                float score = currState.m_isComputerTurn ? deltaScore / powerScale : (deltaScore * -1) / powerScale;
                if (score >= minThreshold && score <= maxThreshold) {
                    colorPossibilities.Add(new ColorSelectPossibility(i, afterPowerBestChain, score));
                }
            }
			yield return null;
        }

        if (colorPossibilities.Count <= 0) {
            yield break;
        }

        // Descending sort by score; index 0 below is the highest.
        colorPossibilities.Sort(delegate(ColorSelectPossibility a, ColorSelectPossibility b) {
            if (b.m_score > a.m_score) {
                return 1;
            }
            if (b.m_score < a.m_score) {
                return -1;
            }
            return 0;
        } );

        int choice = 0;
        callback(colorPossibilities[choice].m_selectedColor, colorPossibilities[choice].m_obligatoryChain, colorPossibilities[choice].m_score);

    }

    /// <summary>
    /// Candidate color index with its best follow-up chain and scaled score.
    /// </summary>
    private struct ColorSelectPossibility
    {
        public int m_selectedColor;
        public TargetPlaceAIChain m_obligatoryChain;
        public float m_score;

        public ColorSelectPossibility(int selected, TargetPlaceAIChain obligatory, float score)
        {
            this.m_selectedColor = selected;
            this.m_obligatoryChain = obligatory;
            this.m_score = score;
        }
    }   

    public bool ChooseTouchPositionInBoard(GameStateAI currState, int colorIndex)
    {
        List<Vector3> targetsGood = new List<Vector3>();
        // Searches the whole current table rather than a chain, and does not exclude places
        // obtained via a bomb.
        foreach (TargetPlaceAI place in currState.m_currTable.m_boardPlaces)
        {
            // The gem color is compared to colorIndex as an integer, so the color enum's order
            // must match the indices 0 to 2 used by CoChooseColor.
            if (place.m_gem != null && place.m_gem.m_item != Item.Cycle && (int)place.m_gem.m_color == colorIndex && place.CanBeTaken())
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
            return true;
        }
        return false;
    }
}
