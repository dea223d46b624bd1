/// <summary>
/// Message shown by the loading overlay.
/// </summary>
public enum LoadingMessageType
{
    Loading,
    PleaseWait,
    WaitForPlayer,
}
