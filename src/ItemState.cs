/// <summary>
/// Life of a dropped item: it is dropped, then activated, then done.
/// </summary>
public enum ItemState
{
    Null,
    Dropped,
    Activated,
    Done,
}
