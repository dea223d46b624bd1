/// <summary>
/// Whether a warp sends the arrow on as it came in or mirrored.
/// </summary>
public enum WarpOrientation
{
    Normal,
    Inverted,
}
