/// <summary>
/// Bonus kind of a run of gems: equal values (Repetition) or +1 steps (Sequence).
/// </summary>
public enum GemCombinationType
{
    None,
    Repetition,
    Sequence,
}
