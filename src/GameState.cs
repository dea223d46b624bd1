/// <summary>
/// Phase of a match.
/// </summary>
public enum GameState
{
    None,
    RoundAnnounce,
    PlayerAnnounce,
    PlayerTurn,
    Wait,
    WaitSimulation,
    GameOver,
}
