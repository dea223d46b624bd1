/// <summary>
/// Strength of a haptic pulse.
/// </summary>
public enum HapticFeedbackType
{
    Tiny,
    Light,
    Strong,
}
