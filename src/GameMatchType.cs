/// <summary>
/// Kind of a recorded match or of an event's matches, as the stage kinds.
/// </summary>
public enum GameMatchType
{
    None,
    Regular,
    Qualifiers,
    Cup,
    Ranked,
    PvP,
}
