/// <summary>
/// How the board moves between turns.
/// </summary>
public enum BoardMode
{
    Normal,
    Rotating,
}
