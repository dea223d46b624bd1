/// <summary>
/// What the board does with a dropped item after ControlItem.CheckReady.
/// </summary>
public enum ItemUpdateResult
{
    Continue,
    Wait,
    ReturnToDying,
    DestroyMe,
}
