using UnityEngine;

/// <summary>
/// The board grid a target sits on: cell (i, j) of the virtual board is the world point
/// (i * m_gridStep, j * m_gridStep), the frame ControlBoard.BoardPosToWorldPos uses. Z passes
/// through unchanged. MapLoader sets the step to the level's cell size.
/// </summary>
public class SnapToGrid : MonoBehaviour
{
    /// <summary>
    /// Size of one board cell in world units (3.333333 on a scale 1 board).
    /// </summary>
    public float m_gridStep = 3.333333f;

    /// <summary>
    /// World position of a virtual board cell, e.g. cell (2, -1) with step 3 is (6, -3).
    /// </summary>
    public Vector3 GetBoardPointInWorld(Vector3 boardPoint)
    {
        return new Vector3(boardPoint.x * m_gridStep, boardPoint.y * m_gridStep, boardPoint.z);
    }

    /// <summary>
    /// The virtual board cell nearest to a world point, e.g. (6.4, -2.2) with step 3 is (2, -1).
    /// </summary>
    public Vector3 GetPointInVirtualBoard(Vector3 worldPoint)
    {
        return new Vector3(Mathf.Round(worldPoint.x / m_gridStep), Mathf.Round(worldPoint.y / m_gridStep), worldPoint.z);
    }

    /// <summary>
    /// A world point moved to the centre of its nearest cell.
    /// </summary>
    public Vector3 AlignPoint(Vector3 worldPoint)
    {
        return GetBoardPointInWorld(GetPointInVirtualBoard(worldPoint));
    }
}
