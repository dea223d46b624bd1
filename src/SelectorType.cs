/// <summary>
/// Where the card selector was opened from: the main menu bar with no element chosen (Main), the card
/// picker with an element chosen (MainMenu), or a match (InGame).
/// </summary>
public enum SelectorType
{
    Main,
    MainMenu,
    InGame,
}
