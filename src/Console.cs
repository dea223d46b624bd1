using UnityEngine;

/// <summary>
/// The game's own logger, written over Debug.Log.
/// </summary>
public static class Console
{
	/// <summary>
	/// Logs a message.
	/// </summary>
	public static void Log(object m)
	{
		Debug.Log(m);
	}

	/// <summary>
	/// Logs an error message.
	/// </summary>
	public static void LogError(object m)
	{
		Debug.LogError(m);
	}

	/// <summary>
	/// Logs a warning message.
	/// </summary>
	public static void LogWarning(object m)
	{
		Debug.LogWarning(m);
	}
}
