using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The class that describes the chests.
/// </summary>
[System.Serializable]
public class Chest
{
	/// <summary>
	/// Defines the total seconds remaining from the creation time.
	/// </summary>
	public int readyOn = 0;

	/// <summary>
	/// Defines the options available in the chest.
	/// </summary>
	public List<string> options = new List<string>();

	// Internal flag to handle remaining seconds.
	System.DateTime readyOnDateTime = new System.DateTime ();

	// Constructor
	public Chest()
	{
	}

	/// <summary>
	/// Refresh the timers from the server data.
	/// </summary>
	public void RefreshTimers()
	{
		// Deadline is counted from the call, so call it right after readyOn is loaded.
		readyOnDateTime = System.DateTime.Now.AddSeconds(readyOn);
	}

	/// <summary>
	/// Returns the remaining seconds for the chests to be opened.
	/// </summary>
	/// <returns>Return the amount of seconds remaining.</returns>
	public int GetRemainingSeconds()
	{
		// Never negative; 0 means ready, or not yet refreshed.
		TimeSpan remainingTime = readyOnDateTime - System.DateTime.Now;
		return Mathf.Max(0, (int)remainingTime.TotalSeconds);
	}
}
