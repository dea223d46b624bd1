/// <summary>
/// Kind of board wall.
/// </summary>
public enum WallType
{
    Normal,
    LimitsSide,
    LimitsBottom,
}
