/*
 * Plain data holders for a cup. Qualifiers tallies stars, matches, victories and points; each
 * GameMatch records one match's scores, stars and opponent; Cup pairs one Qualifiers with its
 * matches.
 */
using System;
using UnityEngine;

/// <summary>
/// The class that describes the qualifiers of a cup.
/// </summary>
[System.Serializable]
public class Qualifiers
{
	public int starsTarget = 0;
	public int starsCount = 0;
	public int matches = 0;
	public int victories = 0;
	public int totalPoints = 0;
}

[System.Serializable]
public class GameMatch
{
	public GameMatchType type = GameMatchType.None;
	public int scoreMine = 0;
	public int scoreOpponent = 0;
	public int starsMine = 0;
    public int starsOpponent = 0;
	public PlayerInfo opponent = new PlayerInfo();
}

[System.Serializable]
public class Cup
{
	public Qualifiers qualifiers = new Qualifiers();
	/// <summary>
	/// Starts empty, so a new Cup has zero matches rather than null.
	/// </summary>
	public GameMatch[] matches = new GameMatch[0];
}
