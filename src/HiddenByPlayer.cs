/// <summary>
/// Which side hid a board possibility's targets (Earthquake).
/// </summary>
public enum HiddenByPlayer
{
    None,
    Computer,
    Opponent,
}
