using System;
using UnityEngine;

/// <summary>
/// The class that describes a game offer.
/// </summary>
[System.Serializable]
public class GameOffer
{
	/// <summary>
	/// Defines the offer code.
	/// </summary>
	public string code = string.Empty;

	/// <summary>
	/// Defines the time to expire.
	/// </summary>
	public int timer = 0;

	// Internal flag to handle remaining seconds.
	System.DateTime untilDateTime = new System.DateTime();

	// Constructor
	public GameOffer()
	{
	}

	/// <summary>
	/// Refresh the timers from the server data.
	/// </summary>
	public void RefreshTimers()
	{
		// Deadline is counted from the moment this is called, not from when the data arrived.
		untilDateTime = System.DateTime.Now.AddSeconds(timer);
	}

	/// <summary>
	/// Returns the remaining seconds for the offer.
	/// </summary>
	/// <returns>Return the amount of seconds remaining.</returns>
	public int GetRemainingSeconds()
	{
		// Before RefreshTimers the deadline is the minimum date, so this returns 0.
		TimeSpan remainingTime = untilDateTime - System.DateTime.Now;
		return Mathf.Max(0, (int)remainingTime.TotalSeconds);
	}
}
