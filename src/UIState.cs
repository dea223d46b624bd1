/// <summary>
/// Screen state of the user interface, entered through ManagerUIMain.EnterState.
/// </summary>
public enum UIState
{
    Null,
    MainMenu,
    MainMenuTutorial,
    InGame,
    PointsCounter,
    CardPicker,
    GetPacks,
    OpenPacks,
    OpenPacksDebug,
    GetTokens,
    FirstPurchaseOffer,
    SeedsPlant,
    PVPList,
    EventList,
    PlayerProfile,
    Settings,
    Credits,
    HowToPlay,
    HelpAndSupport,
    AskForReview,
}
