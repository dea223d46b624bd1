/// <summary>
/// Kind of the generic dialog: one button (Information) or yes and no (Confirmation).
/// </summary>
public enum DialogType
{
    Information,
    Confirmation,
}
