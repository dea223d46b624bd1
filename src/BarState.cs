/// <summary>
/// Layout of the bottom bar.
/// </summary>
public enum BarState
{
    None,
    Menu,
    InGame,
}
