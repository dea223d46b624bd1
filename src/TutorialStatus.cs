/// <summary>
/// Whether the tutorial is running.
/// </summary>
public enum TutorialStatus
{
    Off,
    On,
}
