/// <summary>
/// Element of a power card, of seeds and of flowers. Fire, Ice and Magic are 0, 1, 2: seed, power and
/// card-slot arrays are indexed by the value. WIND and NONE are the extra icon states of the bottom bar
/// buttons (NONE shows the animated icon), and they are counted by the arrays sized with
/// Enum.GetValues, so the data arrays hold five entries.
/// </summary>
public enum Elemental
{
    Fire,
    Ice,
    Magic,
    WIND,
    NONE,
}
