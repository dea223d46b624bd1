using System;
using UnityEngine;

/// <summary>
/// The class that describes a player in the rankings.
/// </summary>
[System.Serializable]
public class PlayerInfoRankings : PlayerInfo
{
	/// <summary>
	/// Holds the place in the hall of fame.
	/// </summary>
	public int place;

	/// <summary>
	/// Holds the flag of being a friend.
	/// </summary>
	public bool isFriend;

	// Constructor overload
	public PlayerInfoRankings(string token, string fbId, string gameName, int gameImage, int gameColor, int xp, int level, bool isFriend, string pvpId, int pvpV, int pvpD, int pvpL, int place) : base(token, fbId, gameName, gameImage, gameColor, xp, level, pvpId, pvpV, pvpD, pvpL)
	{
		// Place and friend flag are ranking-only; the rest goes to the PlayerInfo constructor.
		this.place = place;
		this.isFriend = isFriend;
	}
}
