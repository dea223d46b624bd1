/// <summary>
/// Kind of a stage; parsed by name from the server's progression data (case-sensitive).
/// </summary>
public enum StageType
{
    Regular,
    Challenge,
    Cup,
    Event,
    NormalTournament,
    PvP,
    Qualifiers,
    Ranked,
}
