/// <summary>
/// Mood of Wisey in the tutorial box; the value indexes ScreenTutorialBox.m_wiseyTextures (the second
/// texture, Warning, is the one that shakes).
/// </summary>
public enum WiseyState
{
    Information,
    Warning,
}
