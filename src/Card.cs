/// <summary>
/// The five cards of an element; the value (0 to 4) is the digit of a power code such as "F2" and the
/// index into the deck's count arrays.
/// </summary>
public enum Card
{
    Card1,
    Card2,
    Card3,
    Card4,
    Card5,
}
