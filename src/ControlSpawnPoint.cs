using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registers every live spawn point in one static list that stays ordered by object name.
/// </summary>
public class ControlSpawnPoint : MonoBehaviour
{
	
	/// <summary>
	/// Contains all spawn points in the game. Use any of them as a random spawn point.
	/// </summary>
	public static List<ControlSpawnPoint> m_allSpawnPoints = new List<ControlSpawnPoint>();	// Use this for spawning items
	
	/// <summary>
	/// Start
	/// </summary>
	protected virtual void Start()
	{
		// Add it to the list
		m_allSpawnPoints.Add(this);
		
		// Classify it by name
		m_allSpawnPoints.Sort(delegate (ControlSpawnPoint a, ControlSpawnPoint b)
		{
			// Re-sorting after each add keeps the order the same however Start calls are ordered.
			return a.name.CompareTo(b.name);
		});
	}
	
	/// <summary>
	/// Called when has been destroyed.
	/// </summary>
	protected void OnDestroy()
	{
		// Remove from list
		m_allSpawnPoints.Remove(this);
	}
}
