using System;
using UnityEngine;

/// <summary>
/// The class that describes the garden.
/// </summary>
[System.Serializable]
public class Garden
{
	/// <summary>
	/// Is the number of Vases.
	/// </summary>
	public const int NumVases = 2;

	/// <summary>
	/// Defines the total seconds remaining from the creation time.
	/// </summary>
	public int[] readyOn = new int[NumVases];

    /// <summary>
    /// Defines the seed Type.
    /// </summary>
    public Elemental[] seedType = new Elemental[NumVases];
	/// <summary>
	/// Defines the seeds count when they are harvested.
	/// </summary>
	public int[] seedsCount = new int[NumVases];

	// Internal flag to handle remaining seconds.
	System.DateTime[] readyOnDateTime = new System.DateTime[NumVases];

	// Constructor
	public Garden()
	{
	}

	/// <summary>
	/// Refresh the timers from the server data.
	/// </summary>
	public void RefreshTimers()
	{
		// Turns server-relative seconds into local deadlines; call whenever readyOn is reloaded or
		// the countdowns drift.
		for (int i = 0; i < NumVases; ++i)
			readyOnDateTime[i] = System.DateTime.Now.AddSeconds(readyOn[i]);
	}

	/// <summary>
	/// Returns the remaining seconds for the vase to be ready.
	/// </summary>
	/// <param name="vaseIndex">Defines the number of the Vase.</param>
	/// <returns>Return the amount of seconds remaining.</returns>
	public int GetRemainingSeconds(int vaseIndex)
	{
		// Local clock time, so a device clock change shifts the countdown. Past deadlines give 0.
		TimeSpan remainingTime = readyOnDateTime[vaseIndex] - System.DateTime.Now;
		return Mathf.Max(0, (int)remainingTime.TotalSeconds);
	}
}
