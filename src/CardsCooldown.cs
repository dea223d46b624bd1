using System;

/// <summary>
/// The number of turns a card waits before it can be used again, per Element, indexed by Card
/// (the shape of Deck's counts). Comes with the game variables.
/// </summary>
[System.Serializable]
public class CardsCooldown
{
    public int[] fire = new int[System.Enum.GetValues(typeof(Card)).Length];
    public int[] ice = new int[System.Enum.GetValues(typeof(Card)).Length];
    public int[] magic = new int[System.Enum.GetValues(typeof(Card)).Length];

    /// <summary>
    /// Every card starts at ActionPower's own default of 2 turns until the game variables say
    /// otherwise.
    /// </summary>
    public CardsCooldown()
    {
        for (int i = 0; i < fire.Length; ++i)
        {
            fire[i] = 2;
            ice[i] = 2;
            magic[i] = 2;
        }
    }
}
