/// <summary>
/// State of a player's arrow during a turn.
/// </summary>
public enum ArrowStatus
{
    Resting,
    Aiming,
    Shooting,
    Blocked,
    Cancelled,
    UsePower,
    WaitShootAck,
    WaitForNextShoot,
}
