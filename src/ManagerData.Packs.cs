using System;
using UnityEngine;

[System.Serializable]
public class Packs
{
    /// <summary>
    /// Defines the number of packs divided by bags.
    /// </summary>
    public int[] packs = new int[System.Enum.GetValues(typeof(PackType)).Length];

    /// <summary>
    /// -1 marks an unknown count; GetFirstPackToOpen only picks positive counts.
    /// </summary>
    public Packs()
    {
        // Clear the packs array.
        for (int i = 0; i < packs.Length; ++i)
            packs[i] = -1;
    }

    /// <summary>
    /// Get the number of packs using a PackType.
    /// </summary>
    /// <param name="p">Pack type as index.</param>
    public int GetPackCount(PackType p)
    {
        // Indexed by the PackType value; may return -1 while unset.
        return packs[(int)p];
    }

    /// <summary>
    /// Get the first available bag to open from any type.
    /// </summary>
    /// <returns>The first available bag, <c>null</c> otherwise.</returns>
    public PackType? GetFirstPackToOpen()
    {
        // Lowest PackType index with at least one pack, or null when none.
        for (int i = 0; i < packs.Length; ++i)
        {
            if (packs[i] > 0)
                return (PackType)i;
        }

        return null;
    }
}

/// <summary>
/// Seed entries start at -1, meaning not yet known.
/// </summary>
[System.Serializable]
public class Pocket
{
    /// <summary>
    /// Defines the number of tokens.
    /// </summary>
    public int tokens = 0;
    /// <summary>
    /// Defines the number of seeds divided by Elements.
    /// </summary>
	public int[] seeds = new int[System.Enum.GetValues(typeof(Elemental)).Length];
    /// <summary>
    /// Defines the number of keys.
    /// </summary>
    public int keys = 0;

	// Constructor
	public Pocket()
	{
		// Clear the seed array.
		for (int i = 0; i < seeds.Length; ++i)
			seeds[i] = -1;
	}
}
