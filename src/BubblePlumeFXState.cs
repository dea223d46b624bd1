/// <summary>
/// Animation state of a bubble or cap plume: it waits, moves to the centre, holds the focus, leaves.
/// </summary>
public enum BubblePlumeFXState
{
    Null,
    Waiting,
    Centering,
    Focus,
    Leaving,
}
