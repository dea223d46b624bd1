/// <summary>
/// Animation state of a card pack being opened.
/// </summary>
public enum PackState
{
    Null,
    Idle,
    Zoom,
    TapToOpen,
    Open,
    OpenLoop,
    End,
}
