/*
 * Simulates the AI's look-ahead on the board. A BoardPossibility holds both players' scores and
 * the board places. GetPossibilities copies it once for each distinct chain a takeable place can
 * produce. On each copy it clears the destroyed places, scores the chain and simulates the fall.
 * GameStateAI wraps one board, then builds and ranks those successor boards by score and shooting
 * angle. It groups identical chains, filters them by the computer AI's colour and item rules, and
 * picks a best shot index. Its constructor must run CalculatePossibilities before
 * CalculateBestShotIndex, because the second reads the list the first fills.
 */
using System.Collections.Generic;
using System.Linq;

public class BoardPossibility
{
    public PlayerPossibility m_computer;
    public PlayerPossibility m_enemy;
    public List<TargetPlaceAI> m_boardPlaces; // this one is NOT accumulated, each shoot we evaluate the whole table from current state
    public TargetPlaceAI m_lastShot; // last one that changed the table (not null)
    public TargetPlaceAIChain m_lastChain; // all targets affected by shoot in last move
    /// <summary>
    /// Chooses which side's score GetScore returns and which side IsBetterThan compares, so a board
    /// is always judged for the player who just shot.
    /// </summary>
    public bool m_lastShotIsComputer;
    /// <summary>
    /// Set by AddTargetPlacesToPlayerScore when a scored place carries a Cycle item that was not
    /// obtained via bomb; the copy constructor leaves it false on every copy.
    /// </summary>
    public bool m_chainContainsCycle;
    /// <summary>
    /// Copied into every successor board; when it is Opponent, CalculatePossibilities leaves the
    /// possibilities in generation order instead of sorting them.
    /// </summary>
    public HiddenByPlayer m_hiddenByPlayer;
    public BoardMode m_boardMode;
    public int m_auxScore;
    /// <summary>
    /// Passed to PlayerScore.AddGem on every scored gem, so false makes the whole board score gems
    /// without combo consideration.
    /// </summary>
    public bool m_considerCombo = true;

    public BoardPossibility(PlayerPossibility playerComputer, PlayerPossibility playerEnemy, bool considerCombo = true)
    {
        m_computer = playerComputer;
        m_enemy = playerEnemy;
        m_boardPlaces = TargetPlaceGame.GetTargetPlacesAI();

        // Only the first target that is neither a bubble nor a flower is inspected, because the
        // loop breaks after it; if nobody hides that target, m_hiddenByPlayer keeps its default
        // value.
        for (int i = 0; i < ControlTarget.m_allTargets.Count; i++)
        {
            int index = 0;
            var target = ControlTarget.m_allTargets[i];
            if (target.IsBubble() || target.IsFlower())
                continue;

            var player = target.IsHiddenBy(out index);
            if (player == playerEnemy.m_ctrlPlayer)
                m_hiddenByPlayer = HiddenByPlayer.Opponent;
            else if (player == playerComputer.m_ctrlPlayer)
                m_hiddenByPlayer = HiddenByPlayer.Computer;
            
            break;
        }

        m_boardMode = ControlBoard.GetBoardMode();
        // Angles are generated from the computer player's side and fill each place's m_angles,
        // which GetPossibilities needs to be non-empty before it treats a place as shootable.
        TargetPlaceGame.GenerateAngles(playerComputer.m_ctrlPlayer, m_boardPlaces);
        m_considerCombo = considerCombo;
    }

    /// <summary>
    /// m_lastChain, m_chainContainsCycle and m_auxScore are not taken from the source, so they
    /// start as null, false and zero; GetPossibilities assigns m_lastChain on each copy it keeps.
    /// </summary>
    public BoardPossibility(BoardPossibility other)
    {
        m_computer = other.m_computer.GetCopy();
        m_enemy = other.m_enemy.GetCopy();
        m_lastShot = other.m_lastShot != null ? new TargetPlaceAI(other.m_lastShot) : null;
        // Without a last shot the side flag is forced to false, so a fresh copy scores and
        // compares as the enemy until a shot is recorded.
        m_lastShotIsComputer = other.m_lastShot != null ? other.m_lastShotIsComputer : false;
        m_boardPlaces = TargetPlaceAI.GetBoardPlacesCopy(other.m_boardPlaces);
        m_boardMode = other.m_boardMode;
        m_hiddenByPlayer = other.m_hiddenByPlayer;
        m_considerCombo = other.m_considerCombo;
    }

    public BoardPossibility GetCopy()
    {
        return new BoardPossibility(this);
    }

    public PlayerScore GetComputerScore()
    {
        return m_computer.m_playerScore.GetCopy();
    }

    public PlayerScore GetEnemyScore()
    {
        return m_enemy.m_playerScore.GetCopy();
    }

    public PlayerScore GetScore()
    {
        // Returns the copied score of the side that made the last shot, matching the side
        // IsBetterThan ranks.
        return m_lastShotIsComputer ? GetComputerScore() : GetEnemyScore();
    }

    /// <summary>
    /// Estimates match progress from 0 to 1 as the summed next colour scores of both players over
    /// their summed maximum energy.
    /// </summary>
    public float GetMatchDurationEstimative()
    {
        var computerScore = GetComputerScore();
        var enemyScore = GetEnemyScore();

        // The denominator is floored at 1 so an empty energy total cannot divide by zero; for
        // example max energies summing to 40 with a current count of 10 give 0.25.
        var maxCounters = UnityEngine.Mathf.Max((float)computerScore.GetMaxEnergy().Sum() + enemyScore.GetMaxEnergy().Sum(), 1);
        var currentCount = computerScore.GetColorsScoreNext().Sum() + enemyScore.GetColorsScoreNext().Sum();

        return UnityEngine.Mathf.Max(0, UnityEngine.Mathf.Min(1, currentCount / maxCounters));
    }

    /// <summary>
    /// Get all possible moves from the unique chains that exist in the Guns and on the Hourglasses
    /// </summary>
    public List<BoardPossibility> GetPossibilities(bool isComputer, BoardAIFallMode fallMode, TargetPlaceAIChain forceChain, out List<BoardPossibility> hourglassPossibilities)
    {
        hourglassPossibilities = new List<BoardPossibility>();
        List<BoardPossibility> chainPossibilities = new List<BoardPossibility>();

        // loop through every possible shot
        for (int i = 0; i < m_boardPlaces.Count; i++)
        {
            TargetPlaceAI targetPlace = m_boardPlaces[i];
            // A place yields moves only if it has a gem, can be taken and has at least one
            // shooting angle from GenerateAngles.
            if (targetPlace.m_gem != null && targetPlace.CanBeTaken() && targetPlace.m_angles.Count > 0)
            {
                List<TargetPlaceAIChain> allChains = targetPlace.GetAllChains();
                
                // loop through every unique result chain of the shot
                foreach (var chain in allChains)
                {
                    BoardPossibility copyState = GetCopy(); // certify that copy will be working with the right TargetPlaceAI, with the right Gem etc
                    // The chain was built against this board's places, so it is re-resolved by
                    // index onto the copy's places before anything is changed.
                    var copyChain = copyState.GetChainInBoard(chain);

                    // The stored last shot is the place from this source board's list, not the
                    // copy's place at the same index.
                    copyState.m_lastShot = m_boardPlaces[i]; // savepoint of the curr target place before changing to the next board state (destroyed targets)
                    // Destroyed places are asked of the copy's place at the same index, so the
                    // clearing below works on the copy's places.
                    List<TargetPlaceAI> placesDestroyed = copyState.m_boardPlaces[i].GetDestroyedPlaces(copyChain);
                    TargetPlaceAIChain resultChain = new TargetPlaceAIChain(placesDestroyed);
                    resultChain.m_color = copyChain.m_color;
                    resultChain.m_containsCycleColor = copyChain.m_containsCycleColor;

                    // considering 'forceChain' != null, if chain affected by color is not the same color or is not part of the forceChain, skip this move forecast
                    if (forceChain != null && (forceChain.m_color != resultChain.m_color || !resultChain.IsPartOf(forceChain)))
                        continue;

                    copyState.m_lastChain = resultChain;
                    copyState.m_lastShotIsComputer = isComputer;

                    // destroy every place that was hit by the shoot
                    for (int j = 0; j < placesDestroyed.Count; j++)
                    {
                        TargetPlaceAI value = placesDestroyed[j];
                        value.m_obtainedViaBomb = false;
                        value.m_gem = null;
                    }

                    // calculate Points earned with the move
                    AddTargetPlacesToPlayerScore(copyState, isComputer, resultChain);

                    // Because this overwrites the parameter, every later chain in this call also
                    // uses NoItems once a rotating board has triggered it.
                    if (copyState.m_boardMode == BoardMode.Rotating && fallMode == BoardAIFallMode.NoRespawn)
                        fallMode = BoardAIFallMode.NoItems;

                    // fall targets
                    TargetPlaceAI.SimulateTargetFall(copyState.m_boardPlaces, fallMode);

                    // Every chain that passes the forceChain filter becomes a possibility;
                    // hourglass results are the same object in both lists, so later score changes
                    // to them are seen in both.
                    chainPossibilities.Add(copyState);

                    // this result chain contains a hourglass, create a new board possibility to move on BoardAI, to used when the
                    // hourglass is the target
                    if (resultChain.ContainsItem(Item.Hourglass))
                    {
                        hourglassPossibilities.Add(copyState);
                    }
                }
            }
        }

        return chainPossibilities;
    }

    /// <summary>
    /// This method calculate the Score change in a player score, based on a CHAIN experience
    /// </summary>
    public void AddTargetPlacesToPlayerScore(BoardPossibility board, bool toComputer, TargetPlaceAIChain chain, bool countCombo = true)
    {
        var player = toComputer ? board.m_computer : board.m_enemy;
        for (int i = 0; i < chain.m_boardPlaces.Count; i++)
        {
            var place = chain.m_boardPlaces[i];

            // Places that cannot chain or hold no gem add nothing, but the combo end check below
            // still runs for them.
            if(place.m_canDoChain && place.m_gem != null)
            {
                var gem = place.m_gem.GetCopy();
                // cycle hit!!! get color from chain!
                if (gem.m_color == GameColor.Null)
                    gem.m_color = chain.m_color;
                // begin targets of this chain are affected by color effect!!
                if (i == 0 && countCombo)
                    player.m_playerScore.BeginCombo(gem);

                player.m_playerScore.AddGem(gem, place.m_obtainedViaBomb, m_considerCombo, place.m_isHolyWater);

                // The item test reads the board gem, while ApplyItem receives the copy whose
                // colour may have taken the chain's colour.
                if (place.m_gem.m_item != Item.None && !place.m_obtainedViaBomb)
                {
                    player.m_playerScore.ApplyItem(gem);
                    if (place.m_gem.m_item == Item.Cycle)
                        board.m_chainContainsCycle = true;
                }
            }

            // last target of the chain, stop the combo!!
            if (i == chain.m_boardPlaces.Count - 1 && countCombo)
                player.m_playerScore.EndCombo();
        }
    }

    /// <summary>
    /// Scores the chain on a copy of this board and returns that copy's player; this board is
    /// unchanged, and the copy's places are neither cleared nor dropped.
    /// </summary>
    public PlayerPossibility GetPlayerPossibilityAfterMove(bool toComputer, TargetPlaceAIChain chain)
    {
        var copy = GetCopy();
        AddTargetPlacesToPlayerScore(copy, toComputer, chain);
        return toComputer ? copy.m_computer : copy.m_enemy;
    }

    public int[] GetTargetAmount()
    {
        // Slots 0-2 are indexed by the GameColor value and slot 3 counts Cycle items; gems of no
        // regular colour (bubbles, stones, flowers, rainbow) count in none.
        int[] totalColor = new int[4];
        foreach (var value in m_boardPlaces)
        {
            if (value.m_gem != null)
            {
                // The Cycle test comes first, so a gem carrying a Cycle item counts in slot 3
                // whatever its colour.
                if (value.m_gem.m_item == Item.Cycle)
                    totalColor[3]++;
                else if (value.m_gem.m_color < GameColor.Rainbow)
                    totalColor[(int)value.m_gem.m_color]++;
            }
        }

        return totalColor;
    }

    /// <summary>
    /// Comparison operator for BoardPossibility
    /// </summary>
    public int IsBetterThan(BoardPossibility other)
    {
        PlayerScore thisScore, otherScoreEnemy, otherScoreComputer;
        if (m_lastShotIsComputer)
        {
            thisScore = m_computer.m_playerScore;
            otherScoreEnemy = m_enemy.m_playerScore;
            otherScoreComputer = other.m_computer.m_playerScore;
        }
        else
        {
            thisScore = m_enemy.m_playerScore;
            otherScoreEnemy = m_computer.m_playerScore;
            otherScoreComputer = other.m_enemy.m_playerScore;
        }

        return thisScore.IsBetterThan(otherScoreComputer, 1, true, 1.0f);
    }

    /// <summary>
    /// Maps a chain onto this board by each place's m_index, so the chain must come from a board
    /// with the same place layout; for example places with indices 3 and 4 become this board's
    /// entries 3 and 4, keeping colour and cycle flag.
    /// </summary>
    public TargetPlaceAIChain GetChainInBoard(TargetPlaceAIChain chain)
    {
        List<TargetPlaceAI> newChain = new List<TargetPlaceAI>();
        foreach (var place in chain.m_boardPlaces)
        {
            newChain.Add(m_boardPlaces[place.m_index]);
        }

        var result = new TargetPlaceAIChain();
        result.m_boardPlaces.AddRange(newChain.ToArray());
        result.m_color = chain.m_color;
        result.m_containsCycleColor = chain.m_containsCycleColor;

        return result;
    }

    /// <summary>
    /// Every place linked to the given game place is refreshed from its control target; the loop
    /// does not stop at the first match.
    /// </summary>
    public void UpdateTgtPlace(TargetPlaceGame tgtGame)
    {
        for (int i = m_boardPlaces.Count - 1; i >= 0; i--)
        {
            if (m_boardPlaces[i].m_targetPlaceGame == tgtGame)
                m_boardPlaces[i].SetValue(tgtGame.m_ctrlTarget);
        }
    }
}

//------------------------------------------------------------
public class GameStateAI
{
    public ControlPlayer m_computer;
    public ControlPlayer m_enemy;
    public bool m_isComputerTurn;
    public BoardPossibility m_currTable;
    /// <summary>
    /// The sorting in CalculatePossibilities, when it runs, places the highest-ranked board at
    /// index 0 and the lowest at the end.
    /// </summary>
    public List<BoardPossibility> m_shootPossibilities; // array of possible tables, after each shot!!
    /// <summary>
    /// Groups of indices into m_shootPossibilities whose m_lastChain are equal; the first index of
    /// each group stands for the group. It stays null until CalculateBestShotIndex builds it, which
    /// only happens for a computer player with at least one possibility.
    /// </summary>
    private List<List<int>> m_uniqueChains;
    private int m_bestShotIndex;
    public TargetPlaceAIChain m_forceChain;

    /// <summary>
    /// The table is copied so simulating on it never alters the caller's board; possibilities are
    /// computed first and the best shot chosen from them.
    /// </summary>
    public GameStateAI(ControlPlayer computer, ControlPlayer enemy, BoardPossibility currTable, bool isComputerTurn, BoardAIFallMode fallMode = BoardAIFallMode.FullRespawn, bool useAimLevel = true, TargetPlaceAIChain forceChain = null)
    {
        m_computer = computer;
        m_enemy = enemy;
        m_currTable = currTable.GetCopy();
        m_isComputerTurn = isComputerTurn;
        m_forceChain = forceChain;
        CalculatePossibilities(fallMode, forceChain);
        CalculateBestShotIndex(useAimLevel);
    }

    /// <summary>
    /// Method to check if a specific move is Available in the GameState
    /// </summary>
    public bool MoveExistInState(TargetPlaceAIChain chain)
    {
        if(m_uniqueChains != null)
        {
            for (int i = 0; i < m_uniqueChains.Count; i++)
            {
                var pos = m_shootPossibilities[m_uniqueChains[i][0]];
                if (pos.m_lastChain.IsSupersetOf(chain))
                    return true;
            }
        }
        else
        {
            Console.LogError("Unique Chains are NULL!");
        }

        return false;
    }

    /// <summary>
    /// Returns the group index, not the possibility index, of the first group whose chain is part
    /// of the given one, or -1 if none matches.
    /// </summary>
    public int GetMoveIndex(TargetPlaceAIChain chain)
    {
        if (m_uniqueChains != null)
        {
            for (int i = 0; i < m_uniqueChains.Count; i++)
            {
                var pos = m_shootPossibilities[m_uniqueChains[i][0]];
                if (pos.m_lastChain.IsPartOf(chain))
                    return i;
            }
        }
        else
        {
            Console.LogError("Unique Chains are NULL!");
        }

        return -1;
    }

    public float GetTargetsPercentage(float percentage)
    {
        // A share of the board's place count, floored at 1; for example 30 places at 0.1 give 3,
        // and 5 places at 0.1 give 1 rather than 0.5.
        return UnityEngine.Mathf.Max(m_currTable.m_boardPlaces.Count * percentage, 1);
    }

    public void CalculatePossibilities(BoardAIFallMode fallMode, TargetPlaceAIChain forceChain)
    {
        List<BoardPossibility> hourglassPossibilities = new List<BoardPossibility>();
        // The empty list above is replaced by the out value from GetPossibilities.
        m_shootPossibilities = m_currTable.GetPossibilities(m_isComputerTurn, fallMode, forceChain, out hourglassPossibilities);

        if (m_currTable.m_hiddenByPlayer != HiddenByPlayer.Opponent)
        {
            // sort possibilities by characters score
            m_shootPossibilities.Sort(
                delegate (BoardPossibility t1, BoardPossibility t2)
                {
                    // Boards that rank better for their last shooter come first; ties go to the
                    // shot whose smaller angle is nearest 90 degrees, so angles 80 and 120
                    // (distances 10 and 30) put the 80 shot first.
                    int result = t1.IsBetterThan(t2);
                    if (result < 0)
                        return 1;
                    if (result > 0)
                        return -1;

                    // or by angle
                    return UnityEngine.Mathf.Abs(90.0f - TargetPlaceAI.GetShootingAngleSmaller(t1.m_lastShot)).CompareTo(UnityEngine.Mathf.Abs(90.0f - TargetPlaceAI.GetShootingAngleSmaller(t2.m_lastShot)));
                });

            // add hourglass possibilities FINISHED score into other possibilities so it can be sorted correctly
            if (hourglassPossibilities.Count > 0)
            {
                // For each hourglass board, the first board in sorted order with a different chain
                // is scored into it without combo framing, so its score reflects the best other
                // move that follows the hourglass.
                for (int h = 0; h < hourglassPossibilities.Count; h++)
                {
                    var hourglassPos = hourglassPossibilities[h];

                    // we need to redo the last Combo check, but this time considering that this is the last possibility, maybe combos worked that
                    // where reverted by hourglass killing targets
                    for (int i = 0; i < m_shootPossibilities.Count; i++)
                    {
                        if (!m_shootPossibilities[i].m_lastChain.IsEquals(hourglassPossibilities[h].m_lastChain))
                        {
                            // The index used here is i, the possibility found above.
                            hourglassPos.AddTargetPlacesToPlayerScore(hourglassPos, m_isComputerTurn, m_shootPossibilities[i].m_lastChain, false);

                            // Only the first differing chain is added, so each hourglass board
                            // gains exactly one extra chain.
                            break;
                        }
                    }
                }

                // appy the new sorting of possibilities
                m_shootPossibilities.Sort(
                    delegate (BoardPossibility t1, BoardPossibility t2)
                    {
                        int result = t1.IsBetterThan(t2);
                        if (result < 0)
                            return 1;
                        if (result > 0)
                            return -1;

                        // or by angle
                        return UnityEngine.Mathf.Abs(90.0f - TargetPlaceAI.GetShootingAngleSmaller(t1.m_lastShot)).CompareTo(UnityEngine.Mathf.Abs(90.0f - TargetPlaceAI.GetShootingAngleSmaller(t2.m_lastShot)));
                    });
            }
        }
    }

    public float GetGameProgress()
    {
        // Move count divided by 9 and clamped to 0..1; 3 moves give about 0.33, and 12 moves give
        // 1.
        return UnityEngine.Mathf.Clamp(m_computer.m_numMoves / 9f, 0, 1);
    }

    /// <summary>
    /// Builds the state that follows the chosen best shot, switching the turn unless told not to;
    /// returns null when this state has no moves or the following state has none.
    /// </summary>
    public GameStateAI GetNextBestState(bool changePlayer = true, BoardAIFallMode fallMode = BoardAIFallMode.FullRespawn)
    {
        if (m_shootPossibilities.Count > 0)
        {
            var bestState = new GameStateAI(m_computer, m_enemy, m_shootPossibilities[GetBestShotIndex()], changePlayer ? !m_isComputerTurn : m_isComputerTurn, fallMode);
            if (bestState.m_shootPossibilities.Count > 0)
            {
                return bestState;
            }
        }

        return null;
    }

    public PlayerScore GetComputerScore()
    {
        // Score on the chosen successor board; with no possibilities it warns and falls back to
        // the current table's score.
        if(m_shootPossibilities.Count > 0)
            return m_shootPossibilities[GetBestShotIndex()].m_computer.m_playerScore.GetCopy();

        Console.LogWarning("Next game state would be null, the game is over! Returning the curr state");
        return m_currTable.m_computer.m_playerScore.GetCopy();
    }

    public PlayerScore GetEnemyScore()
    {
        if (m_shootPossibilities.Count > 0)
            return m_shootPossibilities[GetBestShotIndex()].m_enemy.m_playerScore.GetCopy();

        Console.LogWarning("Next game state would be null, the game is over! Returning the curr state");
        return m_currTable.m_enemy.m_playerScore.GetCopy();
    }

    /// <summary>
    /// Picks the colour index where the enemy's visual score is lowest; with ties, IndexOf returns
    /// the lowest index, and the index is cast straight to GameColor.
    /// </summary>
    public GameColor GetBestColorForComputer()
    {
        var visualScore = GetEnemyScore().GetVisualScore();
        var minValue = visualScore.Min();
        var index = System.Array.IndexOf(visualScore, minValue);

        return (GameColor)index;
    }

    /// <summary>
    /// Method used to chose the best shot index based on the AI score and the obligatory/forbidden items/colors
    /// </summary>
    public void CalculateBestShotIndex(bool useAimLevel)
    {
        // With no possibilities the index is 0 and the groups stay as they were, so group-based
        // queries log errors afterwards.
        if (m_shootPossibilities.Count == 0)
        {
            m_bestShotIndex = 0;
            return;
        }

        float aimLevel = 1.0f;
        Item[] forbiddenItems = null;
        Item[] obligatoryItems = null;
        GameColor[] forbiddenColors = null;
        GameColor[] obligatoryColors = null;

        if (m_computer is ControlPlayerComputer)
        {
            var player = (ControlPlayerComputer)m_computer;
            var deadColors = UnityEngine.Mathf.Min(2, m_currTable.m_enemy.m_playerScore.GetDeadColors());
            
            forbiddenItems = player.m_ai.m_forbiddenItems;
            obligatoryItems = player.m_ai.m_obligatoryItems;
            forbiddenColors = player.m_ai.m_forbiddenColors;
            obligatoryColors = player.m_ai.m_obligatoryColors;
            aimLevel = useAimLevel ? player.m_ai.m_difficultyLevel : 1.0f;
        }
        else
        {
            // A non-computer player takes the top of the sorted list with no grouping or
            // filtering.
            m_bestShotIndex = 0;
            return;
        }

        m_uniqueChains = new List<List<int>>();

        // group all the same moves
        for (int i = 0; i < m_shootPossibilities.Count; i++)
        {
            bool addInExistent = true;

            // try to fit in an existing unique chain, give same score moves the same shot chance
            for (int u = 0; u < m_uniqueChains.Count; u++)
            {
                if (m_uniqueChains[u].Count > 0 && m_shootPossibilities[m_uniqueChains[u][0]].m_lastChain.IsEquals(m_shootPossibilities[i].m_lastChain))
                {
                    m_uniqueChains[u].Add(i);
                    addInExistent = false;
                }
            }

            // if not, create new
            if (addInExistent)
            {
                List<int> list = new List<int>();
                list.Add(i);
                m_uniqueChains.Add(list);
            }
        }

        if(forbiddenColors != null && forbiddenColors.Length > 0)
        {
            // Iterating backwards keeps RemoveAt from shifting groups that have not been checked
            // yet; a group is dropped when its chain colour is listed as forbidden.
            for (int c = m_uniqueChains.Count - 1; c >= 0; c--)
            {
                bool removeChain = false;
                foreach (var color in forbiddenColors)
                {
                    if (m_shootPossibilities[m_uniqueChains[c][0]].m_lastChain.m_color == color)
                    {
                        removeChain = true;
                        break;
                    }
                }

                if (removeChain)
                    m_uniqueChains.RemoveAt(c);
            }
        }

        if (obligatoryColors != null && obligatoryColors.Length > 0)
        {
            // Only groups whose chain colour is in the obligatory list survive.
            for (int c = m_uniqueChains.Count - 1; c >= 0; c--)
            {
                bool keepChain = false;
                foreach (var color in obligatoryColors)
                {
                    if (m_shootPossibilities[m_uniqueChains[c][0]].m_lastChain.m_color == color)
                    {
                        keepChain = true;
                        break;
                    }
                }

                if (!keepChain)
                    m_uniqueChains.RemoveAt(c);
            }
        }

        if (m_uniqueChains.Count <= 0)
        {
            Console.LogWarning("AI: filtered every shoot possibility! Will shoot at the worst thing possible");
            // With every group filtered out, the last, lowest-ranked possibility is chosen.
            m_bestShotIndex = m_shootPossibilities.Count - 1;
            return;
        }

        // FIND BEST UNIQUE CHAIN
        int selectedBestChain = 0;
        if (m_shootPossibilities.Count > 0)
        {
            System.Collections.Generic.List<int> bestMovementsIndexes = new System.Collections.Generic.List<int>();
            // Best and worst come from the first and last surviving groups, relying on the sorted
            // order; if they are equal the selection stays at group 0.
            float bestScore = m_shootPossibilities[m_uniqueChains[0][0]].m_computer.m_playerScore.GetComparativeScore(1);
            float worstScore = m_shootPossibilities[m_uniqueChains[m_uniqueChains.Count - 1][0]].m_computer.m_playerScore.GetComparativeScore(1);
            if (bestScore != worstScore)
            {
                // calculate each chain result score
                System.Collections.Generic.List<float> scores = new System.Collections.Generic.List<float>();
                for (int s = 0; s < m_uniqueChains.Count; s++)
                {
                    float currScore = m_shootPossibilities[m_uniqueChains[s][0]].m_computer.m_playerScore.GetComparativeScore(1);
                    // Scores are shifted by the worst so the last group scores zero; comparative
                    // scores 12, 9, 4 and 2 become 10, 7, 2 and 0.
                    float value = currScore - worstScore;
                    scores.Add(value);
                }

                // compare each score make a percentage based on best score
                bestScore = scores[0];
                for (int s = 0; s < scores.Count; s++)
                {
                    float currScore = scores[s];
                    // Each shifted score is taken as a share of the first group's; with 10, 7, 2,
                    // 0 the shares are 1.0, 0.7, 0.2, 0, and a threshold of 0.6 would admit groups
                    // 0 and 1.
                    float scorePercentage = bestScore > 0 ? currScore / bestScore : 1;
                    if (scorePercentage >= PlayerProfile.gameData.gameVars.GetAimThreshold())
                    {
                        bestMovementsIndexes.Add(s);
                    }
                }

                // A higher aim level gives a smaller spread: aim 1.0 always yields group 0, while
                // aim 0.25 with 4 qualifying groups gives 3. The player's m_chanceError modulo 3
                // then picks group 0, 1 or 2. The result is used directly as a group index.
                selectedBestChain = UnityEngine.Mathf.RoundToInt((1.0f - aimLevel) * bestMovementsIndexes.Count);
                selectedBestChain = selectedBestChain > 0 ? m_currTable.m_computer.m_chanceError % selectedBestChain : 0;
            }
        }

        // priority to obligatory items!
        if (obligatoryItems != null && obligatoryItems.Length > 0)
        {
            // The first, best-ranked group containing any obligatory item overrides the
            // score-based choice; if none contains one, the choice stands.
            for (int c = 0; c < m_uniqueChains.Count; c++)
            {
                bool containsItem = false;
                foreach (var item in obligatoryItems)
                {
                    if (m_shootPossibilities[m_uniqueChains[c][0]].m_lastChain.ContainsItem(item))
                    {
                        containsItem = true;
                        break;
                    }
                }

                if (containsItem)
                {
                    selectedBestChain = c;
                    break;
                }
            }
        }

        if (forbiddenItems != null && forbiddenItems.Length > 0)
        {
            // Searches from the current choice towards worse groups for the first one free of
            // forbidden items; if every one from there has one, the choice is kept.
            for (int c = selectedBestChain; c < m_uniqueChains.Count; c++)
            {
                bool containsItem = false;
                foreach (var item in forbiddenItems)
                {
                    if (m_shootPossibilities[m_uniqueChains[c][0]].m_lastChain.ContainsItem(item))
                    {
                        containsItem = true;
                        break;
                    }
                }

                if (!containsItem)
                {
                    selectedBestChain = c;
                    break;
                }
            }
        }

        bool hasShot = false;
        // Within a group of equal chains, the first member whose last-shot place holds a gem
        // without a Cycle item is preferred; otherwise a random member is taken.
        if(m_uniqueChains[selectedBestChain].Count > 1)
        {
            for (int j = 0; j < m_uniqueChains[selectedBestChain].Count; j++)
            {
                var target = m_shootPossibilities[m_uniqueChains[selectedBestChain][j]].m_lastShot;
                if (target.m_gem != null && target.m_gem.m_item != Item.Cycle)
                {
                    m_bestShotIndex = m_uniqueChains[selectedBestChain][j];
                    hasShot = true;
                    break;
                }
            }

            if (!hasShot)
                m_bestShotIndex = m_uniqueChains[selectedBestChain][ComputerAI.m_randControlPlayerComputer.Next() % m_uniqueChains[selectedBestChain].Count];
        }
        else
        {
            m_bestShotIndex = m_uniqueChains[selectedBestChain][0];
        }
    }

    public int GetBestShotIndex()
    {
        return m_bestShotIndex;
    }

    /// <summary>
    /// Returns each group's representative chain in ranking order, or an empty list with an error
    /// when the groups were never built.
    /// </summary>
    public List<TargetPlaceAIChain> GetObtainableChains()
    {
        List<TargetPlaceAIChain> chains = new List<TargetPlaceAIChain>();
        if (m_uniqueChains != null)
        {
            for (int i = 0; i < m_uniqueChains.Count; i++)
            {
                chains.Add(m_shootPossibilities[m_uniqueChains[i][0]].m_lastChain);
            }
        }
        else
        {
            Console.LogError("Unique Chains are NULL!");
        }

        return chains;
    }

    public int GetMoveResultCount()
    {
        // Needs the groups built by CalculateBestShotIndex.
        return m_uniqueChains.Count;
    }

    public BoardPossibility GetMoveResult(int index)
    {
        if (m_uniqueChains != null)
        {
            // An index past the end falls back to the last, lowest-ranked group's board.
            if (m_uniqueChains.Count <= index)
                return m_shootPossibilities[m_uniqueChains[m_uniqueChains.Count - 1][0]];

            return m_shootPossibilities[m_uniqueChains[index][0]];
        }
        else
        {
            Console.LogError("Unique Chains are NULL!");
        }

        // Without groups, the top board of the list is returned after logging an error.
        return m_shootPossibilities[0];
    }
}
