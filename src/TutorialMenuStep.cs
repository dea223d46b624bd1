/// <summary>
/// Tutorial step of the main menu.
/// </summary>
public enum TutorialMenuStep
{
    Null,
    Cards,
    CardPicker,
    Packs,
    Profile,
    PVP,
}
