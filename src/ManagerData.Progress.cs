/*
 * Data classes with no behaviour. Progress holds a tutorial step and arrays of Progression
 * entries, unlocked stages, unlocked items and bonuses. Each entry is a plain record of strings,
 * lists and counts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The class that describes the progress of the player.
/// </summary>
[System.Serializable]
public class Progression
{
    public string stage;
    public string group;
    public string name;
    public string type;
    /// <summary>
    /// The list fields have no initializer, so they stay null on a Progression created with new.
    /// </summary>
    public List<string> modes;
    public string level;
    public List<string> bonuses;
    public List<string> unlocks;
    public int wins;
}

[System.Serializable]
public class UnlockedStage
{
    public string stage;
    public int wins;
}

[System.Serializable]
public class UnlockedItem
{
    public string item;
}

[System.Serializable]
public class Bonus
{
    public string id;
    public int seeds;
}

[System.Serializable]
public class Progress
{
	public int tutorialStep = 0;
    /// <summary>
    /// These arrays start empty rather than null, so loops over a new Progress run zero times.
    /// </summary>
    public Progression[] progression = new Progression[0];
    public UnlockedStage[] unlockedStages = new UnlockedStage[0];
    public UnlockedItem[] unlockedItems = new UnlockedItem[0];
	public Bonus[] bonuses = new Bonus[0];
}
