using System;
using UnityEngine;

/// <summary>
/// The class that describes the team structure.
/// </summary>
[System.Serializable]
public class Team
{
	/// <summary>
	/// Holds the team id.
	/// </summary>
	public string id = string.Empty;
	/// <summary>
	/// Holds a password to access and manage the group.
	/// </summary>
	public string password = string.Empty;
	/// <summary>
	/// Holds a temporal token.
	/// </summary>
	public string token = string.Empty;

	/// <summary>
	/// Holds the group name.
	/// </summary>
	public string name = string.Empty;
	/// <summary>
	/// Holds the group description.
	/// </summary>
	public string desc = string.Empty;

	/// <summary>
	/// Holds the team badge, an array of image indices, one per badge part.
	/// </summary>
	public int[] badgeImage = new int[System.Enum.GetValues(typeof(BadgePart)).Length];
	/// <summary>
	/// Holds the team badge, an array of colors, one per badge part.
	/// </summary>
	public Color[] badgeColor = new Color[System.Enum.GetValues(typeof(BadgePart)).Length];

	/// <summary>
	/// Holds the group nation.
	/// </summary>
	public CountryCode nation = CountryCode.None;
	/// <summary>
	/// Holds the group type The community or the clan.
	/// </summary>
	public TeamType type = TeamType.None;
	/// <summary>
	/// Holds the minimun level to access.
	/// </summary>
	public int minLevel = 0;

	// Constructor
	public Team()
	{
		// Clear the badge.
		for (int i = 0; i < badgeImage.Length; ++i)
			badgeImage[i] = 0;
		// Badge arrays hold one entry per BadgePart; every part starts at image 0 and blue.
		for (int i = 0; i < badgeColor.Length; ++i)
			badgeColor[i] = Color.blue;
	}
}

/// <summary>
/// Part of a team badge; each part has an image and a colour.
/// </summary>
public enum BadgePart
{
    Background,
    Frame,
    Symbol,
}

/// <summary>
/// Nation of a team.
/// </summary>
public enum CountryCode
{
    None,
}

/// <summary>
/// Kind of team.
/// </summary>
public enum TeamType
{
    None,
}
