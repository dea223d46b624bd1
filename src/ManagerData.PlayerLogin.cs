using System;
using UnityEngine;

/// <summary>
/// The class that describes a player login.
/// </summary>
[System.Serializable]
public class PlayerLogin
{
    /// <summary>
    /// Holds the player's Id.
    /// </summary>
    public string id = string.Empty;
    /// <summary>
    /// Holds the player's passcode.
    /// </summary>
    public string passcode = string.Empty;
    /// <summary>
    /// Holds the player's info.
    /// </summary>
    public PlayerInfo info = new PlayerInfo();
    /// <summary>
    /// The tutorial step reached (ManagerTutorial), kept with the save; -1 when none was saved.
    /// </summary>
    public int tutorialStep = -1;

    // Constructor
    public PlayerLogin()
    {
    }

    // Constructor overload
    public PlayerLogin(string id, string passcode, PlayerInfo info)
    {
        this.id = id;
        this.passcode = passcode;
        this.info = info;
    }

    /// <summary>
    /// A login counts only when both id and passcode are non-empty.
    /// </summary>
    public bool IsValid()
    {
        return id.Length > 0 && passcode.Length > 0;
    }

    public bool IsEqual(PlayerLogin other)
    {
        // Two invalid logins are never equal, even if their empty fields match.
        return IsValid() && other.IsValid() && id == other.id && passcode == other.passcode;
    }
}
