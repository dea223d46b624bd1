/// <summary>
/// Clothes palette of Bo and Kikki. The value indexes GameColors.m_playerBoAndKikkiColors, so the two
/// keep the same order; the profile's gameColor is taken modulo the number of values.
/// </summary>
public enum ArcherColor
{
    Green,
    Blue,
    Purple,
    Orange,
    Pink,
    Black,
}
