/// <summary>
/// The power of a card, in the order of the power codes F0-F4, I0-I4, M0-M4 (element, then card).
/// </summary>
public enum PowerType
{
    None,
    BurnColor,
    Earthquake,
    BurnChain,
    VolcanoShuffle,
    Smoke,
    FreezeColor,
    FlipBoard,
    WindsHealing,
    FreezeChain,
    Blizzard,
    CycleChainColors,
    CycleBoardColors,
    Swap,
    WarpHole,
    Rainbow,
}
