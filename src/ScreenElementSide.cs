/// <summary>
/// Side of a paired screen element; for the garden it is the slot index (slot number minus one).
/// </summary>
public enum ScreenElementSide
{
    Left,
    Right,
}
