/// <summary>
/// Kind of warp: one that turns the arrow around a pivot, or a wall.
/// </summary>
public enum WarpType
{
    Pivot,
    Wall,
}
