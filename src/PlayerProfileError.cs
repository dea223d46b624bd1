/// <summary>
/// Error callback of the player-profile server requests, with the server's error code.
/// </summary>
public delegate void PlayerProfileError(string errorCode);
