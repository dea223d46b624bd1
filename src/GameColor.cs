/// <summary>
/// Colour of a gem and a target. The three regular colours come first (0, 1, 2: targets draw
/// `(GameColor)rand.Next(3)`, scores are per colour in arrays of three, and Yellow, Blue, Red line up
/// with Elemental Fire, Ice, Magic as the rewards do). Rainbow follows them, so `color &lt; Rainbow`
/// means a regular colour, and Null, the colour of cycle gems and of bubbles, stones and flowers,
/// is the last value, which the `Length - 1` loops leave out.
/// </summary>
public enum GameColor
{
    Yellow,
    Blue,
    Red,
    Rainbow,
    Null,
}
