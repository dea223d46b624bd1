/// <summary>
/// Item carried by a gem. None (0) is no item: random draws skip it with `1 + Next(Length - 1)`.
/// Null is the same value under the other name that the board AI and Gem.ToString use.
/// </summary>
public enum Item
{
    None,
    Cycle,
    Rainbow,
    Bomb,
    Health,
    Hourglass,
    Bounce,
    Null = None,
}
