/// <summary>
/// Step of the open-packs window's animation.
/// </summary>
public enum OpenPacksAnimState
{
    Null,
    AnimPack,
    TapToShow,
    ShowCaps,
    CountCards,
    ShowDeck,
    FeedbackDeck,
    TapToExit,
}
