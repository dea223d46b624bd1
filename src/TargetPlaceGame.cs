/*
 * Keeps a static registry of board cells, each tied to an in-game target and a pivot object whose
 * position drives linking. LinkAllPlaces casts rays from every cell in four directions to fill
 * neighbours and the up/down column links, then CalculateAllHeights counts the cells below each
 * one. GetTargetPlacesAI snapshots the registry into TargetPlaceAI nodes wired with the same links
 * by index, GenerateAngles sweeps aim angles to record which cells each shot reaches, and
 * SetGemsByBoardAI writes AI gem colours back to the targets. A cell's m_index is its position in
 * m_allPlacesGame, and the index-based lookups rely on that staying true.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class TargetPlaceGame : TargetPlace
{
    public ControlTarget m_ctrlTarget;

    private Transform m_ingameObject;

    /// <summary>
    /// Mirrored Y of the pivot, computed in Flip and read by GetPosition only while m_isInverted is
    /// set.
    /// </summary>
    private float m_invertedY;

    public bool m_isInverted;

    /// <summary>
    /// Shared registry; list position equals each cell's m_index, which the AI lists reuse as their
    /// own indices.
    /// </summary>
    public static List<TargetPlaceGame> m_allPlacesGame = new List<TargetPlaceGame>();

    public TargetPlaceGame(ControlTarget ctrlTargetBlock)
    {
        m_ctrlTarget = ctrlTargetBlock;
        // Taking the count before Add makes the index equal this cell's position in the list.
        m_index = m_allPlacesGame.Count();
        m_allPlacesGame.Add(this);
        m_ingameObject = ManagerGame.instance.CreateTargetPlaceObj();
        m_ingameObject.position = m_ctrlTarget.transform.position;
        m_ingameObject.localScale = m_ctrlTarget.transform.localScale;
        m_ingameObject.name = "TargetPlace " + m_index + " Pivot";
        // Lets a raycast hit on the pivot's collider lead back to this cell in LinkAllPlaces.
        m_ingameObject.GetComponent<TargetPlaceInGame>().m_tgtPlace = this;

        m_isInverted = false;
    }

    /// <summary>
    /// Each call toggles inversion and swaps the column links, so two flips restore the links. The
    /// Y is mirrored about the board centre: centre 5 and pivot y 3 give 7.
    /// </summary>
    public void Flip(float boardCenterY)
    {
        m_isInverted = !m_isInverted;
        TargetPlace auxBlockUp = m_blockUp;
        m_blockUp = m_blockDown;
        m_blockDown = auxBlockUp;
        m_invertedY = 2 * boardCenterY - m_ingameObject.position.y;
    }

    public Vector3 GetPosition()
    {
        // When inverted, x is negated and the stored mirrored Y is used; the pivot object itself
        // is not moved.
        return m_isInverted
               ? new Vector3(m_ingameObject.position.x * -1, m_invertedY, m_ingameObject.position.z)
               : m_ingameObject.position;
    }

    public override bool FallOutOfBoard()
    {
        // Only stone and bubble targets can fall out; walking down the column, any cell that is
        // empty or holds another kind of target stops the fall.
        if (m_ctrlTarget != null &&
            (m_ctrlTarget.IsStone() || m_ctrlTarget.IsBubble()))
        {
            TargetPlaceGame next = (TargetPlaceGame)m_blockDown;
            while (next != null)
            {
                // Targets with No Gem or Which can Damage are OK
                if (next.m_ctrlTarget == null ||
                   (next.m_ctrlTarget && !next.m_ctrlTarget.IsStone() && !next.m_ctrlTarget.IsBubble()))
                {
                    return false;
                }
                next = (TargetPlaceGame)next.m_blockDown;
            }
            // Reached when the bottom is hit and every cell below was stone or bubble, or there
            // was no cell below at all.
            return true; // no targets = fall out
        }

        return false;
    }

    /// <summary>
    /// Gets the target places AI.
    /// </summary>
    /// <returns></returns>
    public static List<TargetPlaceAI> GetTargetPlacesAI()
    {
        // First pass builds every node so that the second pass can link to any index, including
        // later ones.
        List<TargetPlaceAI> targetPlacesAI = new List<TargetPlaceAI>();
        for (int i = 0; i < m_allPlacesGame.Count; i++)
        {
            targetPlacesAI.Add(new TargetPlaceAI(m_allPlacesGame[i]));
        }

        // Link Up and Down boards
        for (int i = 0; i < m_allPlacesGame.Count; i++)
        {
            if (m_allPlacesGame[i].m_blockUp != null)
                targetPlacesAI[i].m_blockUp = targetPlacesAI[m_allPlacesGame[i].m_blockUp.m_index];

            if (m_allPlacesGame[i].m_blockDown != null)
                targetPlacesAI[i].m_blockDown = targetPlacesAI[m_allPlacesGame[i].m_blockDown.m_index];

            for (int j = 0; j < targetPlacesAI[i].m_neighbours.Length; j++)
            {
                if (m_allPlacesGame[i].m_neighbours[j] != null)
                    targetPlacesAI[i].m_neighbours[j] = targetPlacesAI[m_allPlacesGame[i].m_neighbours[j].m_index];
            }
        }
        return targetPlacesAI;
    }

    public static void SetGemsByBoardAI(List<TargetPlaceAI> boardIA)
    {
        // The lists are matched by index, so a size mismatch logs an error and changes nothing.
        if (boardIA.Count != m_allPlacesGame.Count)
        {
            Console.LogError("boardIA size different than original board size!");
            return;
        }

        for (int i = 0; i < m_allPlacesGame.Count; i++)
        {
            // Only the colour is written back; cells with no gem on the AI board are left as they
            // are.
            if (boardIA[i].m_gem != null)
            {
                m_allPlacesGame[i].m_ctrlTarget.SetGemColor(boardIA[i].m_gem.m_color);
            }
        }
    }

    /// <summary>
    /// this calculates how the target place can be reached with the arrow
    /// </summary>
    /// <param name="ctrlPlayer"></param>
    /// <param name="boardPlacesAI"></param>
    public static void GenerateAngles(ControlPlayer ctrlPlayer, List<TargetPlaceAI> boardPlacesAI)
    {
        // redo the angles
        for (int i = 0; i < boardPlacesAI.Count; i++)
        {
            TargetPlaceAI targetPlaceAI = boardPlacesAI[i];
            // Angles from an earlier call are cleared so that every call starts from an empty
            // list.
            targetPlaceAI.m_angles.Clear();
        }

        List<Vector3> hitPositionsAux = new List<Vector3>();
        List<Vector3> normalsAux = new List<Vector3>();
        List<ControlEntity> entitiesAux = new List<ControlEntity>();

        // Calculate AI angle sizes
        ComputerAI ai = null;
        // The angle range comes from whichever side is computer-controlled; with neither, every
        // angle is tried.
        if (ctrlPlayer is ControlPlayerComputer)
        {
            ai = ((ControlPlayerComputer)ctrlPlayer).m_ai;
        }
        else if (ctrlPlayer.m_opponentPlayer is ControlPlayerComputer)
        {
            ai = ((ControlPlayerComputer)ctrlPlayer.m_opponentPlayer).m_ai;
        }

        // Sweeps 20 to 160 degrees in 0.5 steps, which is 281 angles, skipping those outside the
        // AI's minimum and maximum.
        for (float angle = 20f; angle <= 160f; angle += 0.5f)
        {
            if (ai && (angle < ai.GetMinAngle() || angle > ai.GetMaxAngle()))
                continue;

            bool ghostArrow;
            ctrlPlayer.Aim(ctrlPlayer.GetAimOrigin(), angle, 999f, 4, out ghostArrow, ref hitPositionsAux,
                ref normalsAux, ref entitiesAux);

            for (int i = 0; i < entitiesAux.Count; i++)
            {
                ControlEntity entityAux = entitiesAux[i];
                if (entityAux == null) continue;

                if (entityAux is ControlTarget)
                {
                    ControlTarget tgt = (ControlTarget)entityAux;
                    // Each target the shot hit gets this angle, tagged with the ghostArrow flag
                    // Aim returned for the shot.
                    boardPlacesAI[tgt.m_targetPlace.m_index].m_angles.Add(
                        new TargetAngle(angle, ghostArrow));
                }
            }
        }

        // Sort angles
        for (int i = 0; i < boardPlacesAI.Count; i++)
        {
            // Ghost-arrow angles sort first, then the angles closest to vertical, so index 0 holds
            // the preferred shot; for example, 85 (5 from 90) comes before 100 (10 from 90).
            boardPlacesAI[i].m_angles.Sort((a1, a2) =>
            {
                if (a1.m_ghostArrow && !a2.m_ghostArrow)
                {
                    return -1;
                }
                if (a2.m_ghostArrow && !a1.m_ghostArrow)
                {
                    return 1;
                }

                return Mathf.Abs(90f - a1.m_angle).CompareTo(Mathf.Abs(90f - a2.m_angle));
            });
        }
    }

    public static void ClearPlaces()
    {
        m_allPlacesGame.Clear();
    }


    /// <summary>
    /// This  calculates the height of each target 
    /// </summary>
    public static void CalculateAllHeights()
    {
        for (int i = 0; i < m_allPlacesGame.Count; i++)
        {
            TargetPlaceGame target = m_allPlacesGame[i];
            // Height is the number of cells below in the column, so a bottom cell has height 0.
            target.m_height = 0;
            TargetPlace block = target.m_blockDown;
            while (block != null)
            {
                target.m_height++;
                block = block.m_blockDown;
            }
        }
    }

    /// <summary>
    /// Relinks all the places in one line.
    /// </summary>
    public static void RelinkAllPlaces()
    {
        // Colliders of smoke targets are enabled while LinkAllPlaces runs and disabled again
        // afterwards.
        List<ControlTarget> smoke = new List<ControlTarget>();
        for (int i = 0; i < ControlTarget.m_allTargets.Count; i++)
        {
            var target = ControlTarget.m_allTargets[i];
            if (target.IsSmoke())
            {
                target.GetComponent<Collider2D>().enabled = true;
                smoke.Add(target);
            }
        }
 
        for (int i = 0; i < m_allPlacesGame.Count; i++)
        {
            TargetPlaceGame target = m_allPlacesGame[i];
            // Every link and height is reset first, so that links from the old layout cannot
            // survive where no new ray hits.
            target.m_neighbours = new TargetPlace[4];
            target.m_blockUp = null;
            target.m_blockDown = null;
            target.m_height = 0;
        }
        LinkAllPlaces();
        for (int i = 0; i < smoke.Count; i++)
        {
            smoke[i].GetComponent<Collider2D>().enabled = false;
        }

    }

    /// <summary>
    /// Links all places
    /// </summary>
    public static void LinkAllPlaces()
    {
        // Takes the collider of the first cell that has a target; its size sets the ray length for
        // every cell.
        Collider2D col = null;
        for (int i = 0; i < m_allPlacesGame.Count; i++)
        {
            TargetPlaceGame target = m_allPlacesGame[i];
            if (col == null)
            {
                if (m_allPlacesGame[i].m_ctrlTarget == null)
                    continue;
                col = m_allPlacesGame[i].m_ctrlTarget.GetComponent<Collider2D>();
            }
            else
            {
                break;
            }
        }

        // Stop
        if (col == null)
            return;

        for (int i = 0; i < m_allPlacesGame.Count; i++)
        {
            TargetPlaceGame targetPlace = m_allPlacesGame[i];
            for (int j = 0; j < 4; j++)
            {
                Vector2 direction = Vector2.one;
                // GetPosition is used, so an inverted cell casts its rays from its mirrored
                // position.
                Vector2 origin = targetPlace.GetPosition();
                // Twice the extents' length is the collider's diagonal, so a ray reaches just past
                // an adjacent cell; extents (0.5, 0.5) give about 1.41.
                float valueMultiplier = col.bounds.extents.magnitude * 2;

                TargetPlace.Side side = (TargetPlace.Side)j;
                switch (side)
                {
                    case TargetPlace.Side.Left:
                        direction = new Vector2(-1, 0);
                        break;
                    case TargetPlace.Side.Right:
                        direction = new Vector2(1, 0);
                        break;
                    case TargetPlace.Side.Up:
                        direction = new Vector2(0, 1);
                        break;
                    case TargetPlace.Side.Down:
                        direction = new Vector2(0, -1);
                        break;
                }
                TargetPlace target = null;

                // The mask limits hits to the target-place layer where the pivot objects are.
                RaycastHit2D hit = Physics2D.Raycast(
                    origin,
                    direction,
                    valueMultiplier,
                    (1 << g_Globals.m_layerTargetPlace));

                if (hit && hit.transform != null)
                {
                    target = hit.collider.GetComponent<TargetPlaceInGame>().m_tgtPlace;
                }

                // Neighbours are stored from this short ray only, so the longer retry below sets
                // column links but never a neighbour.
                targetPlace.m_neighbours[j] = target;

                // Check in down side with more distance
                if (target == null)
                {
                    // Only the vertical directions retry with a length of 100, linking a column
                    // across gaps, while left and right stay unlinked.
                    if (side == TargetPlace.Side.Up || side == TargetPlace.Side.Down)
                    {
                        valueMultiplier = 100;
                        hit = Physics2D.Raycast(
                            origin,
                            direction,
                            valueMultiplier,
                            (1 << g_Globals.m_layerTargetPlace));

                        if (hit && hit.transform != null)
                        {
                            target = hit.collider.GetComponent<TargetPlaceInGame>().m_tgtPlace;
                        }
                    }
                }

                if (target != null)
                {
                    if (side == TargetPlace.Side.Up)
                    {
                        targetPlace.m_blockUp = target;
                    }
                    else if (side == TargetPlace.Side.Down)
                    {
                        targetPlace.m_blockDown = target;
                    }
                }
            }
        }
        // Heights follow the blockDown chains, so they are recomputed only after every link is
        // set.
        CalculateAllHeights();
    }
}
