/// <summary>
/// Size of a card pack; S to XL are the pack types "0" to "3" sent to the server. None (an offer with
/// no pack) is last, and Packs.packs holds one count per value.
/// </summary>
public enum PackType
{
    S,
    M,
    L,
    XL,
    None,
}
