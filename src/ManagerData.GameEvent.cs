using System;
using UnityEngine;

/// <summary>
/// The class that describes the events.
/// </summary>
[System.Serializable]
public class GameEvent
{
	/// <summary>
	/// Text fields default to null, not empty, so a field missing from the data stays
	/// distinguishable.
	/// </summary>
	public string id = null;
	public string name = null;
	public string desc = null;
	public string imageURL = null;

	public bool enabled = false;

	public GameMatchType matchType = GameMatchType.None;
	public GameEventType eventType = GameEventType.None;
	public GameEventWhen when = GameEventWhen.Inside;

	public string dateBegin = null;
	public string dateEnd = null;

	/// <summary>
	/// Seconds until the event is ready, as given by the data.
	/// </summary>
	public int readyOn = 0;

	public int world = 0;
	public int level = 0;
	public int matches = 0;
	public int victories = 0;

	public int bestScore = 0;
}

/// <summary>
/// Kind of event.
/// </summary>
public enum GameEventType
{
    None,
}

/// <summary>
/// Where now lies against the event's dates.
/// </summary>
public enum GameEventWhen
{
    Before,
    Inside,
    After,
}
