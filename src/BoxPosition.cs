/// <summary>
/// Place of the tutorial box; the value indexes UITutorialBoxPosition.m_anchors. None is the box off
/// screen.
/// </summary>
public enum BoxPosition
{
    None,
    InGame,
    InGame_iPhoneX,
    LevelUp,
    JoinMultiplayer,
    PVP,
    PurchasePacks,
}
