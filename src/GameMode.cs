/// <summary>
/// How a match is played. Single is the same value as Singleplayer (one local player, the HUD shows
/// only player 0).
/// </summary>
public enum GameMode
{
    Singleplayer,
    Multiplayer,
    OnlineMultiplayer,
    Award,
    Single = Singleplayer,
}
