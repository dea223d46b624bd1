/// <summary>
/// Main tutorial step, in the order they are played; Match1 (the first match, against Paws) is 0.
/// </summary>
public enum TutorialStep
{
    Match1,
    Menu1,
    Match2,
    Menu2,
    Match3,
    Menu3,
    Match4,
    Menu4,
    Menu5,
    Cup,
    Ranked,
    PVP,
}
