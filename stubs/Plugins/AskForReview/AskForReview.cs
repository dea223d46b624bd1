// Stand-in for the AskForReview plugin (the store-review prompt): remembers the player's answer in PlayerPrefs.
using System;
using UnityEngine;

public static class AskForReview
{
    /// <summary>PlayerPrefs key of the answer: "Yes", "Later" or "Never".</summary>
    private const string m_choiceKey = "AskForReview_Choice";
    /// <summary>PlayerPrefs key of the time (UTC, round-trip format) of the answer.</summary>
    private const string m_timeKey = "AskForReview_Time";

    /// <summary>The player agreed to review: the store page is the store's own, so only the answer is kept.</summary>
    public static void UserSelected_Yes() { Remember("Yes"); }

    /// <summary>The player wants to be asked again later.</summary>
    public static void UserSelected_RemindMeLaterEvent() { Remember("Later"); }

    /// <summary>The player never wants to be asked again.</summary>
    public static void UserSelected_DontAskAgain() { Remember("Never"); }

    /// <summary>Whether to ask now: never after Yes or Never; after Later, once a day has passed.</summary>
    public static bool ShouldAsk()
    {
        string choice = PlayerPrefs.GetString(m_choiceKey, "");
        DateTime at;
        return choice == "" || (choice == "Later" && DateTime.TryParse(PlayerPrefs.GetString(m_timeKey, ""), null, System.Globalization.DateTimeStyles.RoundtripKind, out at) && DateTime.UtcNow - at >= TimeSpan.FromDays(1));
    }

    private static void Remember(string choice)
    {
        PlayerPrefs.SetString(m_choiceKey, choice);
        PlayerPrefs.SetString(m_timeKey, DateTime.UtcNow.ToString("o"));
    }
}
