using System;
using UnityEngine;

/// <summary>
/// The class that describes an Offer in Seeds.
/// </summary>
[System.Serializable]
public class PackOffer
{
    /// <summary>
    /// Defines the offer Id.
    /// </summary>
    public string id = string.Empty;
    /// <summary>
    /// Defines the number of packs.
    /// </summary>
    public int packs = 0;
    /// <summary>
    /// Defines the type of packs.
    /// </summary>
    public PackType type = PackType.None;
    /// <summary>
    /// Defines the array of seeds per elements.
    /// </summary>
    public int[] seeds = new int[System.Enum.GetValues(typeof(Elemental)).Length];
    /// <summary>
    /// Defines the number of keys.
    /// </summary>
    public int keys = 0;
    /// <summary>
    /// Defines the number of tokens.
    /// </summary>
    public int tokens = 0;
    /// <summary>
    /// Defines the number of cards.
    /// </summary>
    public int numCards = 0;
    /// <summary>
    /// Defines the number of stickers.
    /// </summary>
    public int numStickers = 0;

    /// <summary>
    /// One seed count per Elemental, indexed by the enum value.
    /// </summary>
    public PackOffer()
    {
        // Clear the seed array.
        for (int i = 0; i < seeds.Length; ++i)
            seeds[i] = 0;
    }
}

/// <summary>
/// The class that describes an Offer in Tokens.
/// </summary>
[System.Serializable]
public class TokensOffer
{
    /// <summary>
    /// Defines the offer Id.
    /// </summary>
    public string id = string.Empty;
    /// <summary>
    /// Defines the in game product price.
    /// </summary>
    public string price = string.Empty;
    /// <summary>
    /// Defines the number of tokens.
    /// </summary>
    public int tokens = 0;
}

/// <summary>
/// Server price table: token costs to skip the plant and chest timers, and the offer lists.
/// </summary>
[System.Serializable]
public class Prices
{
    public int plantTokensGetNow = 0;
    public int chestTokensOpenNow = 0;
    public PackOffer[] packOffers = new PackOffer[0];
    public TokensOffer[] tokenOffers = new TokensOffer[0];

    public Prices()
    {
        // Arrays start at length zero, so these loops do nothing for a new object; filled entries
        // come from data.
        for (int i = 0; i < packOffers.Length; ++i)
            packOffers[i] = new PackOffer();

        for (int i = 0; i < tokenOffers.Length; ++i)
            tokenOffers[i] = new TokensOffer();
    }
}
