/// <summary>
/// Where a UICard is shown, which decides its look and animations.
/// </summary>
public enum CardType
{
    Deck,
    Picker_FrontFake,
    Ingame_FrontFake,
    Unlock_FrontFake,
    VS_Screen,
    Open_FrontFake,
    Open_Trigger,
    Open_TurnLoop,
    Open_Chest,
}
