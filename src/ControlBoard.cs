/*
 * Runs the game board as a frame-driven state machine and converts between board cells and world
 * positions. Update calls UpdateState every frame. The usual cycle is StartFall, Idle,
 * TargetsDying, ApplyingItems, WaitToFall, BoardSampling, FallingTargets, then back to Idle or
 * TargetsDying. RotateBoard and CycleBoardColors break into that cycle through Rotating and
 * CycleChainColor. The state, board turn and board mode are static, so they are shared across
 * instances and readable through the static getters. When AI sampling is on, entering Idle
 * captures a virtual board. BoardSampling then runs CoSampleBoards, which tries several random
 * respawns and restores the generator state of the top-ranked sample before new targets fall in.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Troschuetz.Random;

/// <summary>
/// Each state change goes through EnterState, which first runs LeaveState for the current state and
/// then the entry action for the new one. Entry actions may call EnterState again, so a single call
/// can pass through several states before it returns.
/// </summary>
public class ControlBoard : ControlBase {
    /// <summary>
    /// Board object state machine states
    /// </summary>
    public enum State { Null = 0, StartFall, Idle, TargetsDying, ApplyingItems, WaitToFall, BoardSampling, FallingTargets, Rotating, CycleChainColor, };

    /// <summary>
    /// The Rotating state evaluates this curve with normalized time from 0 to 1 and uses the result
    /// as the lerp factor. It leaves Rotating only once the value reaches 1, so the curve must end
    /// at 1 or above.
    /// </summary>
    public AnimationCurve m_rotationCurve;
    public AnimationCurve m_movementCurve;

    /// <summary>
    /// Static, so every board instance shares it. EndComboScore calls EndCombo on it and clears it,
    /// and entering Idle triggers that. Init clears it without ending the combo.
    /// </summary>
    public static PlayerScore m_endComboScore;

    /// <summary>
    /// Reset to zero by Init. Being static, the counter is shared across board instances.
    /// </summary>
    public static int m_spawnedStickers = 0; // number of spawned stickers on board
    public static int m_spawnedKeys = 0;    // number of spawned keys on board

    /// <summary>
    ///  Rotates the entire screen
    /// </summary>
    public Transform m_allTargetsPivot;         // parent transform of all targets on the board
    private Vector3 m_tgtPosition = Vector3.zero;
    private Vector3 m_startPosition = Vector3.zero;
    private float m_movementDelay = 0f;         // allows for a movement delay
    /// <summary>
    /// Set by RotateBoard. Rotating divides elapsed time by it, clamping it to at least 0.01 to
    /// avoid dividing by zero.
    /// </summary>
    private float m_movementDuration;		    // duration of the board's movement
    /// <summary>
    /// Seconds elapsed in the current rotation, reset to zero on entering Rotating.
    /// </summary>
    private float m_movementAmount = 0f;	    // amount that the board has moved so far

    /// <summary>
    /// RotateBoard stores a delta here. Entering Rotating adds the starting Euler angles, making it
    /// absolute. For example, a start of 90 degrees plus a delta of 90 gives a target of 180, and
    /// LeaveState snaps to that value.
    /// </summary>
    private Vector3 m_tgtRotation = Vector3.zero;
    private Vector3 m_startRotation = Vector3.zero;
    /// <summary>
    /// Toggled only by power rotations. ResetRotation checks it to decide whether to turn the board
    /// 180 degrees back.
    /// </summary>
    private bool m_isRotated = false;           // result of the rotation
    /// <summary>
    /// A currTurn of -1 in RotateBoard leaves this value as it was.
    /// </summary>
    private int m_rotationTurn = -1;            // the turn that this rotation was waiting
    /// <summary>
    /// IsRotated reports true while this is non-null. Rotations started with a null player clear
    /// it.
    /// </summary>
    public ControlPlayer m_rotatedByPlayer = null;	    // the player that rotated the board
    /// <summary>
    /// Computed in SetRotationPivots and reapplied after every rotation, so the pivot never drifts.
    /// </summary>
    private Vector3 m_rotationPivot = Vector3.zero;	    // the point around which to rotate the screen

    /// <summary>
    /// Shared by color cycling and combo help. Entering Idle clears it.
    /// </summary>
    private List<List<ControlTarget>> m_tempChains = new List<List<ControlTarget>>();  // temporary combo chain used for color cycling
    public AnimationCurve m_cycleCurve = null;                                          // animation curve for cycling color chains
    private const float m_cycleChainsDuration = 5.0f;                                   // how long to cycle the color
    /// <summary>
    /// Seconds since the cycle started. It is divided by m_cycleChainsDuration and clamped to 1
    /// before the curve is evaluated.
    /// </summary>
    private float m_cycleChainsAmount = 0.0f;                                           // current timer for cycling color chains

    private float m_comboHelpTimer = 0f;        // timer for combo help
    const float m_comboHelptime = 1.0f;         // maximum highlight time


    /// <summary>
    /// Board Offset Stuff
    /// </summary>
    public Collider2D m_boardTop;
    /// <summary>
    /// Only points strictly inside these four colliders count as on the board. The bounds are the
    /// lower edge of the top collider, the upper edge of the bottom, the left edge of the right and
    /// the right edge of the left.
    /// </summary>
    public Collider2D m_boardLeft;
    public Collider2D m_boardRight;
    public Collider2D m_boardBottom;

    /// <summary>
    /// Set by ForceChainCreation and passed to each target spawned in FallingTargets. The item and
    /// highlight are cleared after the first spawned target, and the color only after a spawn pass
    /// that finishes while still in FallingTargets.
    /// </summary>
    private GameColor m_forceColor = GameColor.Null;
    private Item m_forceItem = Item.None;
    private bool m_itemHighlight = false;

    /// <summary>
    /// The last player turn counter PrepareBoard ran for. SetBoardMode resets it to 0.
    /// </summary>
    private static int m_boardTurn;
    private static BoardMode m_boardMode;
    /// <summary>
    /// Built on entering Idle when sampling is enabled. CoSampleBoards copies its per-place angles
    /// only if both boards have the same number of places.
    /// </summary>
    private BoardPossibility m_virtualBoard = null;

    /// <summary>
    /// Static, so GetState and IsBoardResolved can read it without an instance.
    /// </summary>
    private static State m_state;
    private float m_stateTimer = 0f;            // current state timer
    /// <summary>
    /// Set to 0.5 on entering Idle and whenever spawning runs out of recycled targets. Entering
    /// WaitToFall copies it into m_stateTimer.
    /// </summary>
    private float m_waitToFallTime = 0f;        // time to wait to fall
    /// <summary>
    /// Delay before the "Targets enter" sound. It is computed on entering FallingTargets and
    /// counted down in that state's update.
    /// </summary>
    private float m_playNewTargetsSndTimer = 0f;    // timer to play new targets enter sound

    /// <summary>
    /// BOARD FUNCTIONS
    /// </summary>

    public static bool IsBoardResolved(bool keepPlayer)
    {
        // WaitToFall counts as resolved only when the player keeps playing. In that case the
        // WaitToFall update never moves on to BoardSampling, so the board stays put.
        ControlBoard.State boardState = GetState();
        if (keepPlayer) // still board is resolved if keep playing happens
            return (boardState == ControlBoard.State.Idle || boardState == ControlBoard.State.WaitToFall);
        return (boardState == ControlBoard.State.Idle);
    }

    public static void SetBoardMode(BoardMode boardMode)
    {
        // Resetting the turn to 0 makes the next NeedToPrepareBoard call with a counter of 1 or
        // more return true.
        m_boardTurn = 0;
        m_boardMode = boardMode;
    }

    public bool NeedToPrepareBoard(int playerTurnCounter)
    {
        // For example, with m_boardTurn at 3 and a counter of 4 this returns true. After
        // PrepareBoard(4) it returns false until the counter advances again.
        return (m_boardTurn < playerTurnCounter);
    }

    public void PrepareBoard(int playerTurnCounter)
    {
        // Only Rotating mode changes the board. It starts a one-second, 90-degree Z turn with no
        // player, which also clears m_rotatedByPlayer. Any other mode just records the turn.
        switch (m_boardMode)
        {
            case BoardMode.Rotating:
                RotateBoard(null, new Vector3(0, 0, 90), -1, 1f);
                break;
            default: break;
        }
        m_boardTurn = playerTurnCounter;
    }

    public void StartBoardFall()
    {
        // Every place's target is set to Falling. The StartFall update waits until all targets
        // report Idle, and leaving StartFall then computes the rotation pivots.
        foreach (TargetPlaceGame tgtPlace in TargetPlaceGame.m_allPlacesGame)
        {
            tgtPlace.m_ctrlTarget.EnterState(ControlTarget.State.Falling);
        }
        EnterState(State.StartFall);
    }

    public void ForceStartBoardFall()
    {
        //move targets to their place insted!
        if (m_state != State.Idle && m_state != State.StartFall)
        {
            foreach (TargetPlaceGame tgtPlace in TargetPlaceGame.m_allPlacesGame)
            {
                Vector3 tgtPos = tgtPlace.GetPosition();
                if (tgtPlace.m_ctrlTarget != null)
                {
                    tgtPlace.m_ctrlTarget.transform.position = tgtPos;
                }
            }
            EnterState(State.Idle);
        }
    }
    //this is called when timeout is over!
    public void ForceTargetFall()
    {
        // Jumps to BoardSampling from any state. Its entry either starts sampling or goes straight
        // on to FallingTargets.
        EnterState(State.BoardSampling);
    }

    /// Game object state functions
    /// 

    public void Init()
    {
        // Resets the shared counters and rotation and forced-spawn flags. EnterState(Null) still
        // runs LeaveState for the previous state before enabling the component so Update runs
        // again.
        m_spawnedStickers = 0;
        m_spawnedKeys = 0;
        m_isRotated = false;
        m_rotationTurn = -1;
        m_rotatedByPlayer = null;
        m_forceColor = GameColor.Null;
        m_forceItem = Item.None;
        m_itemHighlight = false;
        m_endComboScore = null;
        EnterState(State.Null);
        enabled = true;
    }


    private void Update()
    {
        // The whole state machine advances only here, so it stops while the component is disabled,
        // as LeaveGame does.
        UpdateState(Time.deltaTime);
    }

    public static State GetState()
    {
        return m_state;
    }

    public static BoardMode GetBoardMode()
    {
        return m_boardMode;
    }

    public bool RemoveTargetEffects(ControlPlayer currPlayer, int playerTurnCounter)
    {
        // Returns true if at least one effect was removed, telling the caller to update the score.
        if (currPlayer == null) return false;
        // Sorted by ascending y. The loop below walks backwards, so targets are visited from the
        // top of the board down.
        List<ControlTarget> targetsToCheck = ControlTarget.m_allTargets.OrderBy(x => x.transform.position.y).ToArray().ToList();
        float freezeDelay = 0.2f;
        bool needToUpdateScore = false;
        float prevRoundY = float.MaxValue;
        for (int i = targetsToCheck.Count - 1; i >= 0; i--)
        {
            ControlTarget tgt = targetsToCheck[i];
            if (tgt.GetState() == ControlTarget.State.DeactivatingEffect) continue; // dont deactivate deactivating target

            // Each time the rounded y falls below the recorded row, the delay grows by 0.2, so
            // rows thaw in a top-down cascade. For targets at y 5.1, 5.0 and 2.0, the delays are
            // 0.4, 0.4 (same rounded row) and 0.6.
            if (Mathf.Round(tgt.transform.position.y) < Mathf.Round(prevRoundY))
            {
                prevRoundY = tgt.transform.position.y;
                freezeDelay += 0.2f;
            }

            int effectPlayerTurn;
            // Freeze and hide are removed only when the current player applied them on an earlier
            // turn. Smoke is removed for any player, provided it was applied on an earlier turn.
            if (tgt.IsFrozenBy(out effectPlayerTurn) == currPlayer && effectPlayerTurn < playerTurnCounter)
            {
                tgt.UnfreezeTarget(freezeDelay);
                needToUpdateScore = true;
            }
            if (tgt.IsHiddenBy(out effectPlayerTurn) == currPlayer && effectPlayerTurn < playerTurnCounter)
            {
                tgt.UnturnToSnow(freezeDelay);
                needToUpdateScore = true;
                ManagerSounds.Play("Target freeze", freezeDelay);
            }
            if (tgt.IsSmoke() && tgt.IsSmokedBy(out effectPlayerTurn) && effectPlayerTurn < playerTurnCounter)
            {
                tgt.UnturnToSmoke(freezeDelay);
                needToUpdateScore = true;
            }
        }
        return needToUpdateScore;
    }

    public Vector3 BoardPosToWorldPos(Vector3 boardPos, int boardScale)
    {
        float cellSize;
        // Only x and y are scaled, and z passes through. An unknown scale uses the scale-1 size.
        // For example, scale 2 and board position (1, 2, 5) give world (2.727272, 5.454544, 5).
        switch (boardScale)
        {
            case 1: cellSize = 3.333333f; break;
            case 2: cellSize = 2.727272f; break;
            case 3: cellSize = 2.307692f; break;
            default: cellSize = 3.333333f; break;
        }
        Vector3 worldPos = new Vector3(boardPos.x * cellSize, boardPos.y * cellSize, boardPos.z);
        return worldPos;
    }

    public Vector3? BoardPosToWorldPos(Vector3 boardPos, bool filterTargets = false)
    {
        // The SnapToGrid on the first target does the conversion, so with no targets, or no such
        // component, the result is null.
        if (ControlTarget.m_allTargets.Count > 0)
        {
            SnapToGrid snapToGrid = ControlTarget.m_allTargets[0].GetComponent<SnapToGrid>();
            if (snapToGrid)
            {
                Vector3 worldPos = snapToGrid.GetBoardPointInWorld(boardPos);
                if (worldPos.y < m_boardTop.transform.position.y - m_boardTop.bounds.size.y / 2)
                {
                    if (worldPos.y > m_boardBottom.transform.position.y + m_boardBottom.bounds.size.y / 2)
                    {
                        if (worldPos.x < m_boardRight.transform.position.x - m_boardRight.bounds.size.x / 2)
                        {
                            if (worldPos.x > m_boardLeft.transform.position.x + m_boardLeft.bounds.size.x / 2)
                            {
                                // With filterTargets, any PolygonCollider2D within 0.25 of the
                                // cell centre marks it occupied and the method returns null.
                                if (filterTargets)
                                {
                                    Collider2D[] all = Physics2D.OverlapCircleAll(worldPos, 0.25f);
                                    bool isOcuppied = false;
                                    foreach (Collider2D coll in all)
                                    {
                                        if (coll is PolygonCollider2D)
                                        {
                                            isOcuppied = true;
                                            break;
                                        }
                                    }
                                    if (isOcuppied) return null;
                                }
                                return worldPos;
                            }
                        }
                    }
                }
            }
        }
        return null;
    }

    public Vector3? WorldPosToBoardPos(Vector3 worldPos)
    {
        // Checks the bounds before anything else, so positions outside the borders return null
        // without consulting the grid.
        if (worldPos.y < m_boardTop.transform.position.y - m_boardTop.bounds.size.y / 2)
        {
            if (worldPos.y > m_boardBottom.transform.position.y + m_boardBottom.bounds.size.y / 2)
            {
                if (worldPos.x < m_boardRight.transform.position.x - m_boardRight.bounds.size.x / 2)
                {
                    if (worldPos.x > m_boardLeft.transform.position.x + m_boardLeft.bounds.size.x / 2)
                    {
                        if (ControlTarget.m_allTargets.Count > 0)
                        {
                            SnapToGrid snapToGrid = ControlTarget.m_allTargets[0].GetComponent<SnapToGrid>();
                            if (snapToGrid)
                            {
                                Vector3 boardPos = snapToGrid.GetPointInVirtualBoard(worldPos);
                                return boardPos;
                            }
                        }
                    }
                }
            }
        }
        return null;
    }
    public Vector3? AlignWorldPosToBoard(Vector3 worldPos, bool filterTargets = false)
    {
        // Snaps to the nearest grid point without checking the board borders, unlike the two
        // conversions above.
        if (ControlTarget.m_allTargets.Count > 0)
        {
            SnapToGrid snapToGrid = ControlTarget.m_allTargets[0].GetComponent<SnapToGrid>();
            if (snapToGrid)
            {
                Vector3 worldBoardPos = snapToGrid.AlignPoint(worldPos);
                if (filterTargets)
                {
                    Collider2D[] all = Physics2D.OverlapCircleAll(worldBoardPos, 0.25f);
                    bool isOcuppied = false;
                    foreach (Collider2D coll in all)
                    {
                        if (coll is PolygonCollider2D)
                        {
                            isOcuppied = true;
                            break;
                        }
                    }
                    if (isOcuppied) return null;
                }
                return worldBoardPos;

            }
        }
        return null;
    }

    public List<Vector3> GetBoardPositionsNearTarget(Vector3 tgtPosition, int depth = 1, bool filterTargets = false)
    {
        List<Vector3> pos = new List<Vector3>();
        Vector3? boardPosNulllable = WorldPosToBoardPos(tgtPosition); // board pos
        // Converts the centre to board space, then walks a square of (2*depth+1) by (2*depth+1)
        // cells that includes the centre itself. Rows vary y from bottom to top and columns vary
        // x. Depth 1 gives at most 9 world positions. Cells outside the borders, or occupied cells
        // when filtering, are dropped.
        if (boardPosNulllable.HasValue && boardPosNulllable.HasValue)
        {
            Vector3 boardPos = boardPosNulllable.Value;
            for (int i = depth * -1; i <= depth; i++)
            {
                for (int j = depth * -1; j <= depth; j++)
                {
                    Vector3 nextBoardPos = new Vector3(boardPos.x + j, boardPos.y + i, boardPos.z);
                    Vector3? nextWorldPos = BoardPosToWorldPos(nextBoardPos, false);
                    if (nextWorldPos.HasValue && nextWorldPos.HasValue)
                    {
                        Vector3 nextWorldPosIn = nextWorldPos.Value;

                        if (filterTargets)
                        {
                            Collider2D[] all = Physics2D.OverlapCircleAll(nextWorldPosIn, 0.25f);
                            bool isOcuppied = false;
                            foreach (Collider2D coll in all)
                            {
                                if (coll is PolygonCollider2D)
                                {
                                    isOcuppied = true;
                                    break;
                                }
                            }
                            if (isOcuppied) continue;
                        }
                        pos.Add(nextWorldPosIn);
                    }
                }
            }
        }
        return pos;
    }

    public void ForceChainCreation(GameColor chainColor, Item chainItem, bool highlight = true)
    {
        // Only stores the request. It takes effect at the next spawn pass in FallingTargets.
        m_forceColor = chainColor;
        m_forceItem = chainItem;
        m_itemHighlight = highlight;
    }


    /// <summary>
    /// Board rotation methods
    /// </summary>

    // Rotates the screen by a specified amount
    public void RotateBoard(ControlPlayer player, Vector3 targetRotation, int currTurn = -1, float duration = 1f, bool isPower = false)
    {
        // The rotation is a delta from the pivot's current rotation, because entering Rotating
        // adds the start angles. The state ends by entering ApplyingItems, whose leave step is
        // where the board is snapped and relinked.
        m_tgtRotation = targetRotation;
        m_movementDuration = duration;
        m_rotationTurn = currTurn > -1 ? currTurn : m_rotationTurn;
        m_rotatedByPlayer = player;
        if (isPower)
        {
            m_isRotated = !m_isRotated;
        }
        // Durations above one second play the long sound, and all others the short one.
        if (duration > 1f)
        {
            ManagerSounds.Play("Board rotate long");
        }
        else
        {
            ManagerSounds.Play("Board rotate short");
        }
        EnterState(State.Rotating);
    }

    public Quaternion RotateBoardImmidiate(Vector3 targetRotation, bool additive = false)
    {
        // Sets the rotation instantly without relinking places or straightening targets. It
        // returns the old rotation so the caller can restore it, as entering Idle does around
        // building the virtual board.
        Quaternion previousRot = m_allTargetsPivot.transform.rotation;
        if (additive)
        {
            Vector3 currRot = previousRot.eulerAngles;
            // Additive mode adds the Euler angles to the current ones. For example, a current 90
            // plus 90 gives 180.
            m_allTargetsPivot.transform.rotation = Quaternion.Euler(targetRotation + currRot);
        }
        else
        {
            m_allTargetsPivot.transform.rotation = Quaternion.Euler(targetRotation);
        }
        m_allTargetsPivot.transform.position = m_rotationPivot;
        return previousRot;
    }

    public Quaternion RotateBoardImmidiate(Quaternion targetRotation)
    {
        // Restores an exact rotation, such as one returned by the Vector3 overload.
        Quaternion previousRot = m_allTargetsPivot.transform.rotation;
        m_allTargetsPivot.transform.rotation = targetRotation;
        m_allTargetsPivot.transform.position = m_rotationPivot;
        return previousRot;
    }

    private void SetRotationPivots()
    {
        // The pivot becomes the centre of the bounding box of all place positions. For example,
        // places spanning x from -3 to 3 and y from 0 to 10 give (0, 5).
        m_rotationPivot = Vector3.zero;
        Vector2 minPos = Vector2.one * 999999;
        Vector2 maxPos = Vector2.one * -999999;
        foreach (TargetPlaceGame tgtPlace in TargetPlaceGame.m_allPlacesGame)
        {
            minPos.x = Mathf.Min(minPos.x, tgtPlace.GetPosition().x);
            minPos.y = Mathf.Min(minPos.y, tgtPlace.GetPosition().y);

            maxPos.x = Mathf.Max(maxPos.x, tgtPlace.GetPosition().x);
            maxPos.y = Mathf.Max(maxPos.y, tgtPlace.GetPosition().y);
        }
        m_rotationPivot.x = (minPos.x + maxPos.x) * 0.5f;
        m_rotationPivot.y = (minPos.y + maxPos.y) * 0.5f;
        m_allTargetsPivot.transform.position = m_rotationPivot;
        //move targets into pivot
        foreach (Transform tgtChild in m_allTargetsPivot.transform)
        {
            // Moving the parent shifts every child by the same amount. Subtracting the pivot
            // cancels that, so targets keep their world positions when the pivot starts at the
            // origin.
            tgtChild.transform.position -= (Vector3)m_rotationPivot;
        }
    }

    public bool IsRotated(out int rotatedTurn)
    {
        // The turn is always written out, even when the board is not rotated.
        rotatedTurn = m_rotationTurn;
        return (m_rotatedByPlayer != null);
    }

    public void ResetRotation()
    {
        // A power rotation is undone with a 180-degree turn that toggles the flag back. Because
        // the player passed is null, IsRotated also turns false.
        if (m_isRotated)
        {
            RotateBoard(null, new Vector3(0, 0, 180), -1, 1f, true);
        }
        else
        {
            m_rotatedByPlayer = null;
        }
    }

    /// <summary>
    /// Board Combos code
    /// </summary>

    public List<List<ControlTarget>> GetChains(GameColor? desiredColor)
    {
        // A null color collects chains of every color. Dead targets never start a chain. A target
        // already contained in an earlier chain does not start a new breadth-first search, which
        // avoids collecting the same chain twice.
        List<List<ControlTarget>> chainTargets = new List<List<ControlTarget>>();
        foreach (ControlTarget iTgt in ControlTarget.m_allTargets)
        {
            if (!iTgt.IsTargetAlive()) continue;
            Gem iTgtGem = iTgt.GetGem();
            if (desiredColor != null && ((GameColor)desiredColor != iTgtGem.m_color || desiredColor == null))
            {
                continue;
            }
            bool isInPool = false;
            foreach (List<ControlTarget> list in chainTargets)
            {
                if (list.Contains(iTgt))
                {
                    isInPool = true;
                    break;
                }
            }
            if (!isInPool)
            {
                List<ControlTarget> chain = iTgt.GetBreadthFirstChain();
                chainTargets.Add(chain);
            }
        }
        return chainTargets;
    }

    /// <summary>
    /// Get chains of current player that can be obtained using current colors in the board
    /// </summary>
    /// <param name="desiredColor"></param>
    /// <returns></returns>
    public List<List<ControlTarget>> GetChainsObtainable(ControlPlayer player, GameColor? desiredColor)
    {
        // Works on the player's AI board rather than the live targets, and maps each chain place
        // back to its in-game target. Places with no shooting angle or no gem are skipped. Gems
        // with the Cycle item pass the color filter whatever their color.
        List<List<ControlTarget>> chainTargets = new List<List<ControlTarget>>();
        BoardPossibility currBoard = player.GetCurrentBoard();
        foreach (TargetPlaceAI iTgtAI in currBoard.m_boardPlaces)
        {
            //if target has no action(shot) to join it, skip it!
            if (iTgtAI.m_angles.Count <= 0) continue;
            //if cant find target gem, skip it
            Gem iTgtGem = iTgtAI.m_gem;
            if (iTgtGem == null) continue;
            //if current arrow shot is not the desired target, skip it!
            if (desiredColor != null && ((GameColor)desiredColor != iTgtGem.m_color || desiredColor == null) && (iTgtGem.m_item != Item.Cycle))
            {
                continue;
            }
            //check if is already in chain pool, dont get BFS twice for this target
            bool isInPool = false;
            foreach (List<ControlTarget> list in chainTargets)
            {
                if (list.Contains(iTgtAI.GetTargetInGame()))
                {
                    isInPool = true;
                    break;
                }
            }
            if (!isInPool)
            {
                //get list of possible chains for this target
                List<TargetPlaceAIChain> currChains = iTgtAI.GetAllChains();

                // When a place has several possible chains, only those whose color equals a
                // non-null desiredColor are added, so a null color adds none. A place with exactly
                // one chain has it added without a color check.
                if (currChains.Count > 1)//possible multicombos, send multiple chains!
                {
                    foreach (TargetPlaceAIChain aIChain in currChains)
                    {
                        if (aIChain.m_color == desiredColor && desiredColor != null)
                        {
                            List<ControlTarget> inGameChain = new List<ControlTarget>();
                            foreach (TargetPlaceAI currChainPlace in aIChain.m_boardPlaces)
                            {
                                inGameChain.Add(currChainPlace.GetTargetInGame());
                            }
                            chainTargets.Add(inGameChain);
                        }
                    }
                }
                else if (currChains.Count > 0)
                {
                    List<ControlTarget> inGameChain = new List<ControlTarget>();
                    foreach (TargetPlaceAI currChainPlace in currChains[0].m_boardPlaces)
                    {
                        inGameChain.Add(currChainPlace.GetTargetInGame());
                    }
                    chainTargets.Add(inGameChain);
                }
            }
        }
        return chainTargets;
    }

    public void CycleBoardColors()
    {
        // Gathers every chain on the board. Each alive non-Cycle target remembers its original
        // color and switches to swap display until the CycleChainColor update restores it.
        m_tempChains = GetChains(null);

        foreach (ControlTarget iCtrl in ControlTarget.m_allTargets)
        {
            if (!iCtrl.IsTargetAlive()) continue;
            if (iCtrl.GetGem().m_item == Item.Cycle) continue;
            iCtrl.m_swapBoardOriginalColor = iCtrl.GetGem().m_color;
            iCtrl.m_isSwapBoardColorsActive = true;
        }
        m_cycleChainsAmount = 0.0f;
        EnterState(State.CycleChainColor);
    }

    public void ActivateComboHelp()
    {
        // Drops the chains highlighted last time before choosing new ones.
        if (m_tempChains != null && m_tempChains.Count > 0)
        {
            m_tempChains.Clear();
        }
        ControlPlayer currPlayer = ManagerGame.instance.GetCurrPlayer();
        if (currPlayer.m_score == null) return;
        GameColor? combo = currPlayer.m_score.GetComboColor();
        int mul = currPlayer.m_score.GetCurrComboMul();
        m_comboHelpTimer = m_comboHelptime;

        // With an opponent score, colors the opponent reports as dead are not highlighted. Without
        // one, all four entries stay false.
        bool isNullCombo = (combo == null || combo == null);
        bool[] deadColors = new bool[4] { false, false, false, false };
        if (currPlayer.m_opponentPlayer && currPlayer.m_opponentPlayer.m_score != null)
        {
            currPlayer.m_opponentPlayer.m_score.GetDeadColors(out deadColors);
        }
        if (currPlayer)
        {
            // Highlights chains of the combo color when it is not dead. When there is no combo
            // color but the multiplier is above 1, it highlights chains of every color.
            if ((!isNullCombo && deadColors[(int)(combo.Value)] == false) || (isNullCombo && mul > 1))
            {
                m_tempChains = GetChains(combo);
            }
        }
        if (m_tempChains != null)
        {
            float finalDuration = m_comboHelptime;
            if (currPlayer.m_score != null)
            {
                // The highlight duration is the multiplier minus one, so a multiplier of 3 gives 2
                // seconds. Hidden targets are skipped.
                finalDuration = mul - 1;
            }
            for (int i = 0; i < m_tempChains.Count; i++)
            {
                for (int j = 0; j < m_tempChains[i].Count; j++)
                {
                    ControlTarget ctrl = m_tempChains[i][j];
                    if (ctrl.IsHiddenValue()) continue;
                    ctrl.ActivateHighlight(finalDuration, combo);
                }
            }
        }
    }

    public void EndComboScore()
    {
        // Ends the pending combo once and clears it, so later calls do nothing until a new score
        // is stored.
        if (m_endComboScore != null)
        {
            m_endComboScore.EndCombo();
            m_endComboScore = null;
        }
    }

    public delegate void SamplingComplete();
    /// <summary>
    /// Runs as a coroutine and yields between steps, spreading the AI work over several frames. The
    /// callback runs only after the chosen random state is restored and the places hold their
    /// original targets again.
    /// </summary>
    public IEnumerator CoSampleBoards(ControlPlayer player, int boardSampleSize, bool isMax, SamplingComplete callback)
    {
        List<TargetPlaceGame> tgtPlacestoRespawn = new List<TargetPlaceGame>();
        List<ControlTarget> tgtPlacesOriginalTgts = new List<ControlTarget>();
        BoardPossibility currBoard = new BoardPossibility(new PlayerPossibility(player), new PlayerPossibility(player.m_opponentPlayer), true);
        // Overlays the angles captured at Idle, so shots are judged as they will be after any
        // expected rotation.
        if (m_virtualBoard != null)
        {
            if (currBoard.m_boardPlaces.Count == m_virtualBoard.m_boardPlaces.Count)
            {
                for (int i = 0; i < currBoard.m_boardPlaces.Count; i++)
                {
                    currBoard.m_boardPlaces[i].m_angles = new List<TargetAngle>(m_virtualBoard.m_boardPlaces[i].m_angles.ToArray()); // recreate my angles with virtual board
                }
            }
            else
            {
                Console.Log("Sampling Error! m_virtualBoard and currBoard size are imcompatible!");
            }
        }
        yield return null;
        // Simulates the fall without respawning. Every place left without a gem is one that new
        // targets will fill, and its current target is recorded for restoring later.
        TargetPlaceAI.SimulateTargetFall(currBoard.m_boardPlaces, BoardAIFallMode.NoRespawn);
        foreach (TargetPlaceAI currTgtPlace in currBoard.m_boardPlaces)
        {
            if (currTgtPlace.m_gem == null)
            {
                tgtPlacestoRespawn.Add(currTgtPlace.m_targetPlaceGame);
                tgtPlacesOriginalTgts.Add(currTgtPlace.m_targetPlaceGame.m_ctrlTarget);
            }
        }
        yield return null;
        List<System.Tuple<RandomState, GameStateAI>> randomStates = new List<System.Tuple<RandomState, GameStateAI>>();
        for (int i = 0; i < boardSampleSize; i++)
        {
            // Saves the generator state before this sample's respawn, so restoring it later gives
            // the real spawn the same starting point as this sample.
            RandomState currRandomState = ControlTarget.GetRandGenerator().generator.Save();
            for (int j = 0; j < tgtPlacestoRespawn.Count; j++)
            {
                // Recycled targets are assigned in list order. A place beyond the number of
                // recycled targets is logged and left unchanged.
                if (j < ControlTarget.m_recycleTargets.Count)
                {
                    tgtPlacestoRespawn[j].m_ctrlTarget = ControlTarget.m_recycleTargets[j];
                    tgtPlacestoRespawn[j].m_ctrlTarget.InitTarget(tgtPlacestoRespawn[j], GameColor.Null, Item.None);
                    tgtPlacestoRespawn[j].m_ctrlTarget.EnterState(ControlTarget.State.Null);
                    currBoard.UpdateTgtPlace(tgtPlacestoRespawn[j]);
                }
                else
                {
                    Console.LogError("Board Sample Error! More places to respawn than there are targets to recycle!");
                }
            }
            yield return null;
            GameStateAI currStateAI = new GameStateAI(player, player.m_opponentPlayer,
                currBoard, true, BoardAIFallMode.FullRespawn, true);
            randomStates.Add(new System.Tuple<RandomState, GameStateAI>(currRandomState, currStateAI));
            foreach (ControlTarget tgt in ControlTarget.m_recycleTargets)
            {
                // Recycled targets used by this sample are put back into Dead before the next
                // sample.
                tgt.EnterState(ControlTarget.State.Dead);
            }
            yield return null;
        }
        // Ranks samples by the computer's score from the first shoot possibility. isMax swaps
        // which score is compared against which, flipping the order, and the first entry's saved
        // state wins.
        randomStates.Sort((g1, g2) =>
        {
            PlayerScore g1Score = g1.Item2.m_shootPossibilities[0].m_computer.m_playerScore;
            PlayerScore g2Score = g2.Item2.m_shootPossibilities[0].m_computer.m_playerScore;
            int couldBeBetter = isMax ? g2Score.IsBetterThan(g1Score) : g1Score.IsBetterThan(g2Score);
            return couldBeBetter; // order in reverse, we want to get the lowest possible score
        });
        yield return null;
        //turn random state on
        ControlTarget.SetRandGenerator(randomStates[0].Item1.Restore());
        for (int i = 0; i < tgtPlacestoRespawn.Count; i++)
        {
            tgtPlacestoRespawn[i].m_ctrlTarget = tgtPlacesOriginalTgts[i];
        }
        callback();
        yield break;
    }

    private bool IsSampleEnabled(ControlPlayer currPlayer, bool isTurnStart, out bool isPlayer, out bool isMax)
    {
        // Sampling applies in two cases. Either the current player is a computer whose enemy type
        // is Player, or the current player is human and faces such a computer.
        bool considerBack = (currPlayer is ControlPlayerComputer && ((ControlPlayerComputer)currPlayer).m_ai.m_enemyType == ComputerEnemyType.Player);
        isPlayer = (currPlayer is ControlPlayerHuman && currPlayer.m_opponentPlayer is ControlPlayerComputer && ((ControlPlayerComputer)currPlayer.m_opponentPlayer).m_ai.m_enemyType == ComputerEnemyType.Player);
        // isMax is true for the computer side when its action code is "0", and for the human side
        // when the code is anything else.
        isMax = ((considerBack && currPlayer.m_currActionCode == "0") || (isPlayer && currPlayer.m_currActionCode != "0"));
        return (considerBack || isPlayer);
    }

    private void EnterState(State nextState)
    {
        // LeaveState runs for the old state before m_state changes, even when the new state is the
        // same.
        Console.Log("BOARD STATE: " + nextState.ToString());

        LeaveState(nextState);
        m_state = nextState;
        switch (m_state)
        {
            case State.Idle:
                if (m_tempChains != null)
                {
                    m_tempChains.Clear();
                }
                foreach (ControlTarget tgt in ControlTarget.m_allTargets)
                {
                    tgt.ResetShakeFX();
                }

                // Every board settlement ends the running combo score.
                EndComboScore();
                // board abou to enter idle so there is no more effects applying for both players.
                // create a virtual board using expected rotation
                ControlPlayer currPlayer = ManagerGame.instance.GetCurrPlayer();
                bool isPlayer;
                bool isMax;
                if (IsSampleEnabled(currPlayer, true, out isPlayer, out isMax))
                {
                    ControlPlayer maxPlayer = isPlayer ? currPlayer : currPlayer.m_opponentPlayer;
                    // IsBoardResolved sees Idle here, since m_state is already set. In Rotating
                    // mode the virtual board is therefore captured with the pivot turned an extra
                    // 90 degrees, matching PrepareBoard's turn, and then the previous rotation is
                    // restored.
                    if (m_boardMode == BoardMode.Rotating && IsBoardResolved(currPlayer.KeepPlaying()))
                    {
                        Quaternion previousRot = RotateBoardImmidiate(new Vector3(0, 0, 90), true);
                        m_virtualBoard = new BoardPossibility(new PlayerPossibility(maxPlayer), new PlayerPossibility(maxPlayer.m_opponentPlayer), true);
                        RotateBoardImmidiate(previousRot);
                    }
                    else
                    {
                        m_virtualBoard = new BoardPossibility(new PlayerPossibility(maxPlayer), new PlayerPossibility(maxPlayer.m_opponentPlayer), true);
                    }
                }
                m_waitToFallTime = 0.5f;
                break;
            case State.TargetsDying: break;
            case State.ApplyingItems: break;
            case State.WaitToFall:
                m_stateTimer = m_waitToFallTime;
                break;
            case State.BoardSampling:
                ControlPlayer player = ManagerGame.instance.GetCurrPlayer();
                bool isPlayerSample;
                bool isMaxSample;
                bool didStartSample = false;
                if (IsSampleEnabled(player, false, out isPlayerSample, out isMaxSample))
                {
                    // Sampling is skipped when every recycled target is a stone.
                    bool isAllCycle = true;
                    foreach (ControlTarget tgt in ControlTarget.m_recycleTargets)
                    {
                        if (!tgt.IsStone())
                        {
                            isAllCycle = false;
                            break;
                        }
                    }
                    if (!isAllCycle) // if is not all cycle targets
                    {
                        ControlPlayer maxPlayer = isPlayerSample ? player : player.m_opponentPlayer;
                        ControlPlayer minPlayer = isPlayerSample ? player.m_opponentPlayer : player;
                        // The minimizing side is always the computer by the rules in
                        // IsSampleEnabled, so the cast below holds.
                        float maxScore = maxPlayer.m_score.GetNormalizedScore(); //maximizerPlayer
                        float minScore = minPlayer.m_score.GetNormalizedScore();
                        float difficultyLevel = ((ControlPlayerComputer)minPlayer).m_ai.m_difficultyLevel;
                        // Worked example: minScore 0.5, maxScore 1 and difficulty 0.25 give 0.4995
                        // times 0.5, about 0.25. With 10 maximum samples this rounds to 2, so
                        // sampling runs. The 0.001 keeps a zero maxScore from dividing by zero.
                        float sampleMultiplier = Mathf.Clamp((minScore / (maxScore + 0.001f)) * (1 - Mathf.Pow(difficultyLevel, 0.5f)), 0, 1);
                        int boardSampleSize = Mathf.RoundToInt(sampleMultiplier * PlayerProfile.gameData.gameVars.maxBoardSamples);
                        Console.Log("SAMPLING! Sample Size = " + boardSampleSize);
                        if (boardSampleSize > 1)
                        {
                            StartCoroutine(CoSampleBoards(maxPlayer, boardSampleSize, isMaxSample,
                            delegate ()
                            {
                                // The callback continues only if no other transition happened
                                // while the coroutine ran.
                                if (m_state == State.BoardSampling)
                                {
                                    EnterState(State.FallingTargets);
                                }
                                else
                                {
                                    Console.LogError("Board sample callback error: Unexpected state change!");
                                }
                            }));
                            didStartSample = true;
                        }
                    }
                }
                if (!didStartSample) // didnt sample, go to hell!
                {
                    EnterState(State.FallingTargets);
                }
                break;
            case State.FallingTargets:
                if (g_Globals.m_comboHelpEnabled)
                {
                    foreach (ControlTarget iCtrl in ControlTarget.m_allTargets)
                    {
                        iCtrl.ToggleHighlight(false);
                    }
                }
                //put falling piece for falling
                foreach (TargetPlaceGame targetPlace in TargetPlaceGame.m_allPlacesGame)
                {
                    // if has target and target needs to die
                    if (targetPlace.m_ctrlTarget != null && targetPlace.FallOutOfBoard() && !ControlTarget.m_recycleTargets.Contains(targetPlace.m_ctrlTarget))
                    {
                        //make it fall
                        targetPlace.m_ctrlTarget.EnterState(ControlTarget.State.Falling);
                    }
                }
                //make targets fall
                foreach (TargetPlaceGame targetPlace in TargetPlaceGame.m_allPlacesGame)
                {
                    // Starting from each bottom place and walking up, every empty place takes the
                    // nearest target above it. For a column of A, empty, empty, B from the bottom,
                    // B drops into the second place and the top two end empty.
                    if (targetPlace.m_blockDown == null)
                    {
                        TargetPlaceGame targetPlaceObj = targetPlace;
                        while (targetPlaceObj != null)
                        {
                            if (targetPlaceObj.m_ctrlTarget == null)
                            {
                                TargetPlaceGame falledTargetPlace = (TargetPlaceGame)targetPlaceObj.m_blockUp;
                                while (falledTargetPlace != null)
                                {
                                    if (falledTargetPlace.m_ctrlTarget)
                                    {
                                        break;
                                    }
                                    falledTargetPlace = (TargetPlaceGame)falledTargetPlace.m_blockUp;
                                }
                                if (falledTargetPlace != null && falledTargetPlace.m_ctrlTarget != null)
                                {
                                    targetPlaceObj.m_ctrlTarget = falledTargetPlace.m_ctrlTarget;
                                    falledTargetPlace.m_ctrlTarget = null;
                                    targetPlaceObj.m_ctrlTarget.m_targetPlace = targetPlaceObj;
                                    targetPlaceObj.m_ctrlTarget.EnterState(ControlTarget.State.Falling);
                                }
                            }
                            targetPlaceObj = (TargetPlaceGame)targetPlaceObj.m_blockUp;
                        }
                    }
                }


                if (ManagerTutorial.instance.IsInTutorialMatch())
                {
                    ManagerTutorial.instance.PrepareBoard();
                }
                //sort recycles ids
                ControlTarget.m_recycleTargets.Sort((t1, t2) => { return t1.m_id.CompareTo(t2.m_id); });
                //spawn targets
                foreach (TargetPlaceGame targetPlace in TargetPlaceGame.m_allPlacesGame)
                {
                    if (targetPlace.m_ctrlTarget == null)
                    {
                        // When recycled targets run out, spawning stops and the board moves to
                        // WaitToFall, so the state check below leaves the remaining setup undone.
                        if (ControlTarget.m_recycleTargets.Count == 0)
                        {
                            m_waitToFallTime = 0.5f;
                            EnterState(State.WaitToFall);
                            break;
                        }
                        else
                        {
                            targetPlace.m_ctrlTarget = ControlTarget.m_recycleTargets[0];
                            ControlTarget.m_recycleTargets.RemoveAt(0);
                            targetPlace.m_ctrlTarget.gameObject.SetActive(true);
                            // The forced color stays for every target in this pass, while the
                            // forced item and highlight apply only to the first.
                            targetPlace.m_ctrlTarget.InitTarget(targetPlace, m_forceColor, m_forceItem, m_itemHighlight);
                            m_forceItem = Item.None;
                            m_itemHighlight = false;
                            foreach (ControlTarget iCtrlShake in ControlTarget.m_allTargets)
                            {
                                iCtrlShake.RemoveFromTargetsToShake(targetPlace.m_ctrlTarget);
                            }
                            //set higher position
                            targetPlace.m_ctrlTarget.transform.position = targetPlace.GetPosition() + new Vector3(0, 40, 0);
                            targetPlace.m_ctrlTarget.EnterState(ControlTarget.State.Falling);
                        }
                    }
                }

                // The WaitToFall transition above has already replaced this state.
                if (m_state != State.FallingTargets) break;

                m_forceColor = GameColor.Null;

                // The sound delay is half the larger of 0.85 and the longest fall timer. A 1.2
                // timer gives 0.6, and otherwise it is 0.425.
                m_playNewTargetsSndTimer = 0.85f; // start at 0.85 because targets dont start falling at same time
                //longest fall
                foreach (TargetPlaceGame plc in TargetPlaceGame.m_allPlacesGame)
                {
                    if (plc.m_ctrlTarget && plc.m_ctrlTarget.GetState() == ControlTarget.State.Falling)
                    {
                        m_playNewTargetsSndTimer = Mathf.Max(m_playNewTargetsSndTimer, plc.m_ctrlTarget.m_timerToFall);
                    }
                }
                m_playNewTargetsSndTimer *= 0.5f;
                break;
            case State.Rotating:
                // Turns the stored delta into an absolute target by adding the current angles.
                m_startRotation = m_allTargetsPivot.transform.rotation.eulerAngles;
                m_tgtRotation += m_startRotation;
                m_movementAmount = 0f;
                break;
        }
    }

    private void LeaveState(State nextState)
    {
        switch (m_state)
        {
            case State.StartFall:
                // The pivot is set only after the first fall, once every place position is known.
                SetRotationPivots();        // set position of the pivot first
                break;
            case State.Idle:
                if (g_Globals.m_comboHelpEnabled)
                {
                    foreach (ControlTarget iCtrl in ControlTarget.m_allTargets)
                    {
                        iCtrl.ToggleHighlight(false);
                    }
                }
                break;
            case State.TargetsDying: break;
            case State.ApplyingItems: break;
            case State.WaitToFall: break;
            case State.FallingTargets: break;
            case State.Rotating:
                // Snaps to the exact target rotation, whether or not the curve reached it, before
                // re-sorting targets and relinking places for the new layout.
                m_allTargetsPivot.transform.rotation = Quaternion.Euler(m_tgtRotation);
                m_allTargetsPivot.transform.position = m_rotationPivot;
                RecreateBoardPlaces();
                break;
        }
    }

    private void UpdateState(float dt)
    {
        switch (m_state)
        {
            case State.StartFall:
                // All targets must be Idle before the board is considered settled after the first
                // fall.
                bool isAllTargetsActive = true;
                //make sure all targets arrived at destination
                foreach (ControlTarget iCtrl in ControlTarget.m_allTargets)
                {
                    if (iCtrl.GetState() != ControlTarget.State.Idle)
                    {
                        isAllTargetsActive = false;
                        break;
                    }
                }
                if (isAllTargetsActive)
                {
                    EnterState(State.Idle);
                }
                break;
            case State.Idle:
                bool areAllTargetsIdle = true;
                //make sure all targets arrived at destination
                foreach (ControlTarget iCtrl in ControlTarget.m_allTargets)
                {
                    if (iCtrl.GetState() != ControlTarget.State.Idle)
                    {
                        areAllTargetsIdle = false;
                        break;
                    }
                }
                // Any moving target or any target waiting for recycling restarts the resolve
                // cycle.
                if (!areAllTargetsIdle || ControlTarget.m_recycleTargets.Count > 0)
                {
                    EnterState(State.TargetsDying);
                }
                break;
            case State.TargetsDying:
                if (m_stateTimer > 0)
                {
                    //wait a bit before going to the next state
                    m_stateTimer -= dt;
                }
                else
                {
                    bool areTargetsWorking = false;
                    foreach (ControlTarget iCtrl in ControlTarget.m_allTargets)
                    {
                        ControlTarget.State state = iCtrl.GetState();
                        // Waits until no target is dying, moving, changing an effect or changing
                        // an item, and the current player's arrow is no longer in flight.
                        if (state == ControlTarget.State.Dying || state == ControlTarget.State.Moving ||
                            state == ControlTarget.State.ActivatingEffect || state == ControlTarget.State.DeactivatingEffect ||
                            state == ControlTarget.State.ChangingItem)
                        {
                            areTargetsWorking = true;
                            break;
                        }
                    }
                    bool isShooting = ManagerGame.instance.GetCurrPlayer().m_arrowStatus == ArrowStatus.Shooting;
                    if (!areTargetsWorking && !isShooting)
                    {
                        EnterState(State.ApplyingItems);
                    }
                }
                break;
            case State.ApplyingItems:

                List<ControlItem> markedToRemove = new List<ControlItem>();
                // Items are checked in order. Wait stops checking later items for this frame.
                foreach (ControlItem iCtrlItem in ControlItem.m_droppedItems)
                {
                    ItemUpdateResult itemResult = iCtrlItem.CheckReady();
                    if (itemResult == ItemUpdateResult.Wait)
                    {
                        break;
                    }
                    // ReturnToDying switches state but still removes the items marked so far. That
                    // item stays in the list, so the empty check below cannot also fire.
                    if (itemResult == ItemUpdateResult.ReturnToDying)
                    {
                        EnterState(State.TargetsDying);
                        break;
                    }
                    if (itemResult == ItemUpdateResult.DestroyMe)
                    {
                        iCtrlItem.Die();
                        markedToRemove.Add(iCtrlItem);
                    }
                }
                // Destroyed items are removed after the loop, because the list cannot change while
                // it is being enumerated.
                foreach (ControlItem iCtrl in markedToRemove)
                {
                    ControlItem.m_droppedItems.Remove(iCtrl);
                }
                // An empty item list, for example right after a rotation, goes straight to
                // WaitToFall.
                if (ControlItem.m_droppedItems.Count <= 0)
                {
                    EnterState(State.WaitToFall);
                }
                break;
            case State.WaitToFall:
                m_stateTimer -= dt;
                //if there is plumes running and if timeout alerady passed
                if (m_stateTimer <= 0 && BubblePlumeFX.m_allPlumes.Count <= 0)
                {
                    bool areTargetsWorking = false;
                    foreach (ControlTarget iCtrl in ControlTarget.m_allTargets)
                    {
                        ControlTarget.State state = iCtrl.GetState();
                        if (state == ControlTarget.State.Dying || state == ControlTarget.State.Moving ||
                            state == ControlTarget.State.ActivatingEffect || state == ControlTarget.State.DeactivatingEffect ||
                                state == ControlTarget.State.ChangingItem)
                        {
                            areTargetsWorking = true;
                            break;
                        }
                    }
                    // While the player keeps playing, the board can only go back to dying or
                    // applying items. It never proceeds to sampling and falling.
                    if (ManagerGame.instance.GetCurrPlayer().KeepPlaying())
                    {
                        if (areTargetsWorking)
                        {
                            EnterState(State.TargetsDying);
                        }
                        else if (ControlItem.m_droppedItems.Count > 0)
                        {
                            EnterState(State.ApplyingItems);
                        }
                    }
                    else if (areTargetsWorking)
                    {
                        EnterState(State.TargetsDying);
                    }
                    else if (ControlItem.m_droppedItems.Count > 0)
                    {
                        EnterState(State.ApplyingItems);
                    }
                    else if (ManagerGame.instance.m_isBoardReadyToFall)
                    {
                        EnterState(State.BoardSampling);
                    }
                }
                break;
            case State.FallingTargets:
                if (m_playNewTargetsSndTimer > 0)
                {
                    m_playNewTargetsSndTimer -= dt;
                    if (m_playNewTargetsSndTimer <= 0)
                    {
                        m_playNewTargetsSndTimer = 0;
                        ManagerSounds.Play("Targets enter", 0.5f);
                    }
                }
                bool areAllTargetsStandingBy = false;
                foreach (ControlTarget iCtrl in ControlTarget.m_allTargets)
                {
                    // The flag is true while any target is still falling.
                    if (iCtrl.GetState() == ControlTarget.State.Falling)
                    {
                        areAllTargetsStandingBy = true;
                        break;
                    }
                }

                if (!areAllTargetsStandingBy && m_playNewTargetsSndTimer <= 0)
                {
                    // Leftover recycled targets mean the refill was incomplete, so the cycle runs
                    // again through TargetsDying.
                    if (ControlTarget.m_recycleTargets.Count == 0)
                        EnterState(State.Idle);
                    else
                        EnterState(State.TargetsDying);
                }
                break;
            case State.Rotating:
                // Rumble is requested every frame of the turn.
                CameraMan.DoRumbleLF(0.25f);
                m_movementAmount += dt;                                                  // increase the amount of entering
                // For example, with a 1-second duration and 0.5 seconds elapsed, the curve is
                // evaluated at 0.5. Time past the duration is held at 1.
                float curveAmount = m_rotationCurve.Evaluate(Mathf.Min((m_movementAmount / Mathf.Max(m_movementDuration, 0.01f)), 1f));  // calc the curved movement amount
                // Euler angles are lerped component by component. For example, turning from 0 to
                // 90 degrees in Z passes through 45 degrees at a factor of 0.5.
                var anim = Vector3.Lerp(m_startRotation, m_tgtRotation, curveAmount);   // determine the next position of the transform
                m_allTargetsPivot.transform.rotation = Quaternion.Euler(anim);
                //fix targets rotation!
                for (int i = 0; i < ControlTarget.m_allTargets.Count; i++)
                {
                    ControlTarget iTgt = ControlTarget.m_allTargets[i];
                    // Targets and their items are reset to no rotation each frame, so they stay
                    // upright while the parent turns.
                    iTgt.transform.rotation = Quaternion.identity;
                    if (iTgt.m_item != null)
                    {
                        iTgt.m_item.transform.rotation = Quaternion.identity;
                    }
                }

                if (curveAmount >= 1f)                                                  // check if it is at its destination
                {
                    EnterState(State.ApplyingItems);
                }
                break;
            case State.CycleChainColor:
                m_cycleChainsAmount += dt;
                // Time is clamped at the duration, so the state can only end if the curve's value
                // at its end is zero or below.
                float cyclecurveAmount = m_cycleCurve.Evaluate(Mathf.Min((m_cycleChainsAmount / Mathf.Max(m_cycleChainsDuration, 0.01f)), 1f));
                // For example, a curve value of 0.05 gives floor(3), which is 3 color steps ahead
                // of the original.
                int reactionLoops = Mathf.Abs(Mathf.FloorToInt(cyclecurveAmount * 60));

                foreach (List<ControlTarget> currList in m_tempChains)
                {
                    foreach (ControlTarget ctrl in currList)
                    {
                        Gem ctrlGem = ctrl.GetGem();
                        if (ctrlGem.m_item == Item.Cycle) continue;

                        int index = System.Array.IndexOf(GameColors.m_cycleColors, ctrl.m_swapBoardOriginalColor);
                        if (index > -1)
                        {
                            int cycleIndex = index + reactionLoops;
                            // The shown color wraps around the cycle list. With 4 colors, an
                            // original index of 1 plus 3 steps gives index 0.
                            ctrl.m_swapBoardColor = GameColors.m_cycleColors[cycleIndex % GameColors.m_cycleColors.Length];
                            if (cyclecurveAmount <= 0) //revert back to original color
                            {
                                // On finishing, the gem takes the color after the current swap
                                // color. At a curve value of exactly 0 there are no steps, so the
                                // gem ends one step past its original color.
                                int colorIndex = (System.Array.IndexOf(GameColors.m_cycleColors, ctrl.m_swapBoardColor) + 1) % GameColors.m_cycleColors.Length;
                                ctrl.SetGemColor(GameColors.m_cycleColors[colorIndex]);
                                ctrl.m_isSwapBoardColorsActive = false;
                            }
                        }
                    }
                }

                // All chains are handled before the list is cleared and the board returns to Idle.
                if (cyclecurveAmount <= 0) //revert back to original color
                {
                    m_tempChains.Clear();
                    EnterState(State.Idle);
                }


                break;
        }
    }

    public void RecreateBoardPlaces()
    {
        //Sort targetCtrlList by position
        ControlTarget.m_allTargets.Sort((t1, t2) => { float yComparison = Mathf.Abs(t1.transform.position.y - t2.transform.position.y); if (yComparison < 0.1f) return t1.transform.position.x.CompareTo(t2.transform.position.x); return t1.transform.position.y.CompareTo(t2.transform.position.y); });
        // recreate targetPlace (used for rotated screen)
        TargetPlaceGame.RelinkAllPlaces();
    }

    public void LeaveGame()
    {
        // Disabling the component first stops Update. EnterState(Null) still runs LeaveState for
        // the current state, so an unfinished rotation is snapped and relinked.
        enabled = false;
        EnterState(State.Null);
    }
}
