using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// This class represent a single node of the board in the AI version.
/// </summary>
public class TargetPlaceAI : TargetPlace
{
    /// <summary>
    /// The target place game.
    /// </summary>
    public TargetPlaceGame m_targetPlaceGame;
    /// <summary>
    /// The identifier.
    /// </summary>
    public int m_id;
    /// <summary>
    /// The gem.
    /// </summary>
    public Gem m_gem;
    /// <summary>
    /// The can be taken.
    /// </summary>
    public bool m_canBeTaken;
    /// <summary>
    /// The can do chain.
    /// </summary>
    public bool m_canDoChain;
    /// <summary>
    /// The is frozen.
    /// </summary>
    public bool m_isFrozen;
    /// <summary>
    /// The is hidden.
    /// </summary>
    public bool m_isHidden;
    public bool m_isHolyWater;
    public bool m_isStone;
    public bool m_isBubble;
    public bool m_isSmoke;
    /// <summary>
    /// The independent randomizer for generating next gem.
    /// </summary>
    public static Troschuetz.Random.StandardGenerator m_randTargetPlaceIA = new Troschuetz.Random.StandardGenerator(999);

    /// <summary>
    /// If the targetPlaceGame is null or has been used this mean that the
    /// targetplace must be respawned.
    /// </summary>
    public bool m_canBeRespawn;

    public bool m_obtainedViaBomb;

    /// <summary>
    /// The index comes from the game cell so board copies and angle lists can address the same
    /// slot.
    /// </summary>
    public TargetPlaceAI(TargetPlaceGame targetPlaceGame) : this(targetPlaceGame.m_ctrlTarget, false)
    {
        m_targetPlaceGame = targetPlaceGame;
        m_index = targetPlaceGame.m_index;
        m_obtainedViaBomb = false;
    }

    public TargetPlaceAI(ControlTarget ctrlTarget, bool ignoreTargetPlace = false)
    {
        // Values are read from the control target only when it is still attached to a place,
        // unless ignoreTargetPlace forces it.
        if (ctrlTarget != null && (ignoreTargetPlace || ctrlTarget.m_targetPlace != null))
        {
            SetValue(ctrlTarget);
        }
        else
        {
            // A null control target marks an empty hole that must never be refilled; a detached
            // one keeps its id and may respawn.
            if (ctrlTarget == null)
            {
                m_canBeRespawn = false;
                m_id = -1;
            }
            else
            {
                m_id = ctrlTarget.m_id;
                m_canBeRespawn = true;
            }

            m_gem = null;
            m_canBeTaken = false;
            m_canDoChain = false;
            m_isFrozen = false;
            m_isHidden = false;
            m_isHolyWater = false;
            m_isStone = false;
            m_isBubble = false;
            m_isSmoke = false;
        }
        m_obtainedViaBomb = false;
    }

    /// <summary>
    /// Copy Constructor.
    /// </summary>
    public TargetPlaceAI(TargetPlaceAI targetPlaceAI)
    {
        m_id = targetPlaceAI.GetId();
        m_targetPlaceGame = targetPlaceAI.m_targetPlaceGame;
        // The gem is copied so simulated moves on the copy never touch the source board's gem.
        m_gem = targetPlaceAI.m_gem != null ? targetPlaceAI.m_gem.GetCopy() : null;
        m_canBeTaken = targetPlaceAI.m_canBeTaken;
        m_canDoChain = targetPlaceAI.m_canDoChain;
        m_isFrozen = targetPlaceAI.m_isFrozen;
        m_isHidden = targetPlaceAI.m_isHidden;
        m_index = targetPlaceAI.m_index;
        // ToList gives the copy its own angle list, so clearing or sorting one board's angles
        // leaves the other alone.
        m_angles = targetPlaceAI.m_angles.ToList();
        m_isHolyWater = targetPlaceAI.m_isHolyWater;
        m_isStone = targetPlaceAI.m_isStone;
        m_isBubble = targetPlaceAI.m_isBubble;
        m_isSmoke = targetPlaceAI.m_isSmoke;
        m_canBeRespawn = targetPlaceAI.m_canBeRespawn;
        m_obtainedViaBomb = targetPlaceAI.m_obtainedViaBomb;
    }

    /// <summary>
    /// Gets the identifier.
    /// </summary>
    /// <returns></returns>
    public int GetId()
    {
        return m_id;
    }

    /// <summary>
    /// Copy the values from targetPlaceAI to this instance
    /// </summary>
    /// <param name="targetPlaceAI"></param>
    public void CopyValues(TargetPlaceAI targetPlaceAI)
    {
        // The gem reference is shared, not copied; used when a gem falls from one cell into
        // another, after which the source cell's gem is set to null.
        m_gem = targetPlaceAI.m_gem;
        m_canBeTaken = targetPlaceAI.m_canBeTaken;
        m_canDoChain = targetPlaceAI.m_canDoChain;
        m_isFrozen = targetPlaceAI.m_isFrozen;
        m_isHidden = targetPlaceAI.m_isHidden;
        m_isHolyWater = targetPlaceAI.m_isHolyWater;
        m_isStone = targetPlaceAI.m_isStone;
        m_isBubble = targetPlaceAI.m_isBubble;
        m_isSmoke = targetPlaceAI.m_isSmoke;
        m_canBeRespawn = targetPlaceAI.m_canBeRespawn;
        m_obtainedViaBomb = targetPlaceAI.m_obtainedViaBomb;
    }

    /// <summary>
    /// Sets a value from a controlTargetBlock.
    /// </summary>
    /// <param name="ctrlTarget"></param>
    public void SetValue(ControlTarget ctrlTarget)
    {
        if (m_targetPlaceGame == null)
        {
            m_targetPlaceGame = ctrlTarget.m_targetPlace;
        }
        m_id = ctrlTarget.m_id;

        // Cycle gems get a Null colour so they do not count as any single colour until
        // GetAllChains tries each one.
        Gem gem = ctrlTarget.GetGem().GetCopy();
        if (gem.m_item == Item.Cycle)
        {
            gem.m_color = GameColor.Null;
        }
        m_gem = gem;
        m_canBeTaken = ctrlTarget.CanBeTaken();
        m_canDoChain = ctrlTarget.CanDoChain();
        m_isFrozen = ctrlTarget.IsFrozen();
        m_isHidden = ctrlTarget.IsHiddenValue();
        m_isHolyWater
        = ctrlTarget.IsHolyWater();
        m_isStone = ctrlTarget.IsStone();
        m_isBubble = ctrlTarget.IsBubble();
        m_isSmoke = ctrlTarget.IsSmoke();
        m_canBeRespawn = true;
    }

    /// <summary>
    /// Respawn this instance.
    /// </summary>
    public void Respawn(bool items = true)
    {
        // Uses the shared static generator with a fixed seed, so simulated respawns repeat the
        // same sequence across runs.
        GameColor rColor = GameColors.m_cycleColors[m_randTargetPlaceIA.Next(GameColors.m_cycleColors.Length)];
        int value = 1;

        // Item indices start at 1 to skip the first enum value; with N items the result ranges
        // over 1 to N-1.
        Item item = !items
                    ? Item.Null
                    : (float)m_randTargetPlaceIA.NextDouble() < ControlTarget.GetChanceItem()
                    ? (Item)(1 + m_randTargetPlaceIA.Next(Enum.GetValues(typeof(Item)).Length - 1))
                    : Item.Null;

        m_gem = new Gem(value, rColor, item);
        m_canBeTaken = true;
        m_canDoChain = true;
        m_isFrozen = false;
        m_isHidden = false;
        m_isHolyWater
        = false;
        m_isStone = false;
        m_isBubble = false;
        m_isSmoke = false;
        m_canBeRespawn = true;
        m_obtainedViaBomb = false;
    }

    /// <summary>
    /// Check if the target can be taken, if is not frozen and can do chain.
    /// </summary>
    /// <returns></returns>
    public bool CanBeTaken()
    {
        return
            m_canDoChain &&
            m_canBeTaken &&
            !m_isFrozen &&
            !m_isSmoke;
    }

    /// <summary>
    /// Gets the target in game.
    /// </summary>
    /// <returns></returns>
    public ControlTarget GetTargetInGame()
    {
        // The index check only guards the lookup; the target itself is found by matching id, not
        // by position.
        if (m_index >= 0 && m_index < ControlTarget.m_allTargets.Count)
        {
            foreach (ControlTarget target in ControlTarget.m_allTargets)
            {
                if (target.m_id == m_id)
                {
                    return target;
                }
            }
            return null;
        }
        else
        {
            Console.LogError("Could not find index in allTargets list!");
            return null;
        }
    }

    public List<TargetPlaceAIChain> GetAllChains()
    {
        List<TargetPlaceAIChain> result = new List<TargetPlaceAIChain>();
        // A cycle gem matches any colour, so one chain is built per colour, then the colour is
        // reset to Null.
        if (m_gem != null && m_gem.m_item == Item.Cycle)
        {
            // Only the regular colours are tried: a chain of Rainbow (3) would index the scores' arrays of three.
            for (int i = 0; i < Gem.m_numRegularColorTypes; i++)
            {
                m_gem.m_color = (GameColor)i;
                result.Add(GetChain());
            }
            m_gem.m_color = GameColor.Null;
        }
        else
        {
            result.Add(GetChain());
        }
        return result;
    }

    /// <summary>
    /// Gets the chain, based on this target gem color going up, down, left, right
    /// through the neighboards.
    /// </summary>
    /// <returns></returns>
    private TargetPlaceAIChain GetChain()
    {
        // Breadth-first flood over same-coloured or cycle neighbours, starting at this cell.
        if (m_gem == null)
        {
            Console.LogError("TargetPlaceAI GetChain not possible: Gem is NULL!");
            return (new TargetPlaceAIChain());
        }

        TargetPlaceAIChain result = new TargetPlaceAIChain();
        Queue<TargetPlaceAI> nextToRead = new Queue<TargetPlaceAI>();
        nextToRead.Enqueue(this);
        result.m_color = m_gem.m_color;
        TargetPlaceAI ctrlTargetAux = null;
        while (nextToRead.Count > 0)
        {
            ctrlTargetAux = nextToRead.Dequeue();
            // A cell can be queued more than once before it is visited; this skip keeps each cell
            // in the chain once.
            if (result.m_boardPlaces.Contains(ctrlTargetAux))
            {
                continue;
            }

            // The start cell is only added if it can be taken, but its neighbours are still
            // explored when it can chain.
            if (ctrlTargetAux.CanBeTaken())
            {
                if (ctrlTargetAux.m_gem.m_item == Item.Cycle)
                {
                    result.m_containsCycleColor = true;
                }
                result.m_boardPlaces.Add(ctrlTargetAux);
            }

            if (ctrlTargetAux.m_canDoChain)
            {
                for (int i = 0; i < 4; i++)
                {
                    TargetPlaceAI neighboard = (TargetPlaceAI)ctrlTargetAux.m_neighbours[i];
                    if (neighboard != null && neighboard.m_gem != null && !result.m_boardPlaces.Contains(neighboard))
                    {
                        Gem gemOfNeighbour = neighboard.m_gem;

                        // Always add same color or cycle color
                        if (m_gem.m_color == gemOfNeighbour.m_color ||
                            gemOfNeighbour.m_item == Item.Cycle)
                        {
                            if (neighboard.CanBeTaken() && neighboard.m_canDoChain)
                            {
                                nextToRead.Enqueue(neighboard);
                            }
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Gets the list of target places that will be destroyed by all bombs gem in this chain.
    /// </summary>
    /// <param name="chain"></param>
    /// <returns>A list that contains all the targetplaces destroyed after the destruction of the bombs of the chain</returns>
    public List<TargetPlaceAI> GetDestroyedPlaces(TargetPlaceAIChain chain)
    {
        // Collects the chain cells, then each bomb clears outward in all four directions,
        // triggering further bombs.
        List<TargetPlaceAI> destroyedPlaces = new List<TargetPlaceAI>();
        List<TargetPlaceAI> bombsToDestroy = new List<TargetPlaceAI>();
        for (int i = 0; i < chain.m_boardPlaces.Count; i++)
        {
            TargetPlaceAI targetPlace = chain.m_boardPlaces[i];
            if(!destroyedPlaces.Contains(targetPlace))
                destroyedPlaces.Add(targetPlace);

            // If this target is a bomb tgt, add it to the list
            if (targetPlace.m_gem != null && targetPlace.m_gem.m_item == Item.Bomb)
            {
                bombsToDestroy.Add(targetPlace);
            }
        }

        List<TargetPlaceAI> bombsDone = new List<TargetPlaceAI>();
        // Search all targets to destroy
        while (bombsToDestroy.Count > 0)
        {
            // Search the next bomb to destroy
            TargetPlaceAI bombTgt = bombsToDestroy[0];
            bombsToDestroy.RemoveAt(0);
            // Check if this bomb is already done
            if (bombsDone.Contains(bombTgt))
            {
                continue;
            }

            bombsDone.Add(bombTgt);
            if (!destroyedPlaces.Contains(bombTgt))
                destroyedPlaces.Add(bombTgt);

            if (bombTgt.m_canDoChain)
            {
                // Check in all directions the target blocks to destroy
                for (int i = 0; i < 4; i++)
                {
                    TargetPlaceAI neighbour = (TargetPlaceAI)bombTgt.m_neighbours[i];
                    // Destroy all gems until there is a gem that can be neither taken nor unfrozen
                    while (neighbour != null)
                    {
                        // Empty and smoke cells are passed over without stopping the blast.
                        if (neighbour.m_gem != null && !neighbour.m_isSmoke)
                        {
                            if (neighbour.CanBeTaken())
                            {
                                if (neighbour.m_gem.m_item == Item.Bomb && !bombsDone.Contains(neighbour))
                                {
                                    bombsToDestroy.Add(neighbour);
                                }
                                if (!destroyedPlaces.Contains(neighbour))
                                {
                                    // Marks cells reached only by a blast so ContainsItem ignores
                                    // items they hold.
                                    neighbour.m_obtainedViaBomb = true;
                                    destroyedPlaces.Add(neighbour);
                                }
                            }
                            else if (neighbour.m_isFrozen)
                            {
                                // A frozen gem is removed and the blast keeps going past it, so
                                // this alters the board passed in.
                                neighbour.m_gem = null; // remove frozen
                            }
                            else
                            {
                                // Any other untakeable cell stops the blast in this direction.
                                break;
                            }
                        }
                        neighbour = (TargetPlaceAI)neighbour.m_neighbours[i];
                    }
                }
            }
        }
        return destroyedPlaces;
    }

    /// <summary>
    /// Angles are sorted with ghost-arrow shots first, then closest to 90 degrees, so index 0 is
    /// the preferred angle, not the smallest; returns 0 when unreachable.
    /// </summary>
    public static float GetShootingAngleSmaller(TargetPlaceAI targetPlace)
    {
        if(targetPlace.m_angles.Count > 0)
        {
            return targetPlace.m_angles[0].m_angle;
        }
        return 0;
    }

    /// <summary>
    /// Repeats falling until no stone or bubble sits at a column bottom, since removing one lets
    /// more gems fall.
    /// </summary>
    public static void SimulateTargetFall(List<TargetPlaceAI> boardPlacesAI, BoardAIFallMode fallMode = BoardAIFallMode.FullRespawn)
    {
        // Falldown all gems
        bool done = false;
        while (!done)
        {
            // First falldown all gems, column by column from the bottom
            for (int i = 0; i < boardPlacesAI.Count; i++)
            {
                // Only bottom cells start a column walk; each column is processed upward from
                // there.
                if (boardPlacesAI[i].m_blockDown == null)
                {
                    TargetPlaceAI target = boardPlacesAI[i];
                    while (target != null)
                    {
                        if (target.m_gem == null)
                        {
                            TargetPlaceAI gemUp = (TargetPlaceAI)target.m_blockUp;
                            while (gemUp != null)
                            {
                                if (gemUp.m_gem != null)
                                {
                                    break;
                                }
                                gemUp = (TargetPlaceAI)gemUp.m_blockUp;
                            }

                            if (gemUp != null && gemUp.m_gem != null)
                            {
                                // Pulls the nearest gem above down into the gap, which keeps
                                // column order intact.
                                target.CopyValues(gemUp);
                                gemUp.m_gem = null;
                            }
                        }

                        target = (TargetPlaceAI)target.m_blockUp;
                    }
                }
            }
            done = true;
            // Then remove the stones and bubbles that reached the bottom
            for (int i = 0; i < boardPlacesAI.Count; i++) 
            {
                TargetPlaceAI target = boardPlacesAI[i];
                if (target.m_blockDown == null)
                {
                    while (target != null)
                    {
                        if (target.m_gem == null)
                        {
                            target = (TargetPlaceAI)target.m_blockUp;
                            continue;
                        }

                        // Stones and bubbles resting at the bottom, with only empty cells below,
                        // leave the board here.
                        if (target.m_isStone || target.m_isBubble)
                        {
                            done = false;
                            target.m_gem = null;
                        }
                        else
                        {
                            break;
                        }
                        target = (TargetPlaceAI)target.m_blockUp;
                    }
                }
            }
        }

        // Null and NoRespawn modes leave empty cells empty after the fall.
        switch (fallMode)
        {
            case BoardAIFallMode.FullRespawn:
                for (int i = 0; i < boardPlacesAI.Count; i++)
                {
                    if (boardPlacesAI[i].m_gem == null && boardPlacesAI[i].m_canBeRespawn)
                    {
                        boardPlacesAI[i].Respawn();
                    }
                }
                break;
            case BoardAIFallMode.NoItems:
                for (int i = 0; i < boardPlacesAI.Count; i++)
                {
                    if (boardPlacesAI[i].m_gem == null && boardPlacesAI[i].m_canBeRespawn)
                    {
                        boardPlacesAI[i].Respawn(false);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Gets a copy of the board places.
    /// </summary>
    /// <param name="original"></param>
    /// <returns></returns>
    public static List<TargetPlaceAI> GetBoardPlacesCopy(List<TargetPlaceAI> original)
    {
        // Cells are cloned first and linked second, because links point by m_index into the new
        // list.
        List<TargetPlaceAI> result = new List<TargetPlaceAI>();
        for (int i = 0; i < original.Count; i++)
        {
            result.Add(new TargetPlaceAI(original[i]));
        }

        // Link Up and Down boards
        for (int i = 0; i < original.Count; i++)
        {
            if (original[i].m_blockUp != null)
                result[i].m_blockUp = result[original[i].m_blockUp.m_index];

            if (original[i].m_blockDown != null)
                result[i].m_blockDown = result[original[i].m_blockDown.m_index];

            for (int j = 0; j < result[i].m_neighbours.Length; j++)
            {
                if (original[i].m_neighbours[j] != null)
                    result[i].m_neighbours[j] = result[original[i].m_neighbours[j].m_index];
            }
        }
        return result;
    }

    /// <summary>
    /// Gets all target places who gems has the same game color.
    /// </summary>
    /// <param name="boardPlaces"></param>
    /// <param name="color"></param>
    /// <returns></returns>
    public static List<TargetPlaceAI> GetAllTargetPlaces(List<TargetPlaceAI> boardPlaces, GameColor color)
    {
        List<TargetPlaceAI> allTargetPlacesResult = new List<TargetPlaceAI>();

        foreach (TargetPlaceAI targetPlace in boardPlaces)
        {
            if (targetPlace.m_gem != null)
            {
                // Cycle gems count as every colour.
                if (targetPlace.m_gem.m_item == Item.Cycle || targetPlace.m_gem.m_color == color)
                {
                    allTargetPlacesResult.Add(targetPlace);
                }
            }
        }

        return allTargetPlacesResult;
    }

    public static List<TargetPlaceAIChain> GetAllChains(List<TargetPlaceAI> boardPlaces, bool filterUnreachable = false)
    {
        return GetAllChains(boardPlaces, null, filterUnreachable);
    }

    /// <summary>
    /// Gets all chains possibles of this board.
    /// </summary>
    /// <param name="boardPlaces"></param>
    /// <param name="filterColor"> A boolean array to filter the colors of chains we DO WANT. True means we want.</param>
    /// <returns>A list of chains</returns>
    public static List<TargetPlaceAIChain> GetAllChains(List<TargetPlaceAI> boardPlaces, bool[] filterColor, bool filterUnreachable = false)
    {
        List<TargetPlaceAIChain> chains = new List<TargetPlaceAIChain>();
        for (int i = 0; i < boardPlaces.Count; i++)
        {
            TargetPlaceAI targetPlace = boardPlaces[i];
            // The gem null check comes after CanBeTaken, which does not read the gem.
            if (!targetPlace.CanBeTaken() || targetPlace.m_gem == null)
                continue;

            int colorValue = (int)targetPlace.m_gem.m_color;
            // Cycle gems skip the start filter since their colour is decided per chain below.
            if (filterColor != null && targetPlace.m_gem.m_item != Item.Cycle && colorValue < filterColor.Length)
            {
                if (!filterColor[colorValue])
                    continue;
            }

            if (filterUnreachable && targetPlace.m_angles.Count <= 0)
            {
                continue;
            }
            List<TargetPlaceAIChain> chainsFound = targetPlace.GetAllChains();

            for (int j = 0; j < chainsFound.Count; j++)
            {
                TargetPlaceAIChain chain = chainsFound[j];
                // Unlike the check above, this index has no length guard, so filterColor must
                // cover every chain colour.
                if (filterColor != null && !filterColor[(int)chain.m_color])
                    continue;

                bool containsTheSame = false;
                // Deduplicates by id string, so the same cells found from different start cells
                // count once.
                for (int k = 0; k < chains.Count; k++)
                {
                    if (chains[k].IsEquals(chain))
                    {
                        containsTheSame = true;
                        break;
                    }
                }
                if (!containsTheSame)
                    chains.Add(chain);
            }
        }
        return chains;
    }
}

public enum BoardAIFallMode
{
    Null,
    FullRespawn,
    NoItems,
    NoRespawn,
}
