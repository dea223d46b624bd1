using System;
using UnityEngine;

// Constants
// ---------------------------------------------------------
/// <summary>
/// The class that describes a player character.
/// </summary>
[System.Serializable]
public class PlayerInfo
{
    /// <summary>
    /// The constant containing the number of cards a player can select.
    /// </summary>
    public const int numSelCards = 3;

    /// <summary>
    /// Level 1 costs 150 XP and each later level costs 1.044 times the one before, capped at 1000
    /// per level.
    /// </summary>
    private const int m_xpMinValue = 150;
    private const int m_xpMaxGap = 1000;
    private const double m_xpExpCurve = 1.044;
    private const int m_maxPlayerLevel = 9999;

    private ManagerFacebook.User m_fbUser;

    /// <summary>
    /// Holds the player's token.
    /// </summary>
    public string token = string.Empty;
    /// <summary>
    /// Holds the player's facebook Id.
    /// </summary>
    public string fbId = string.Empty;
    /// <summary>
    /// Holds the player's game name.
    /// </summary>
    public string gameName = string.Empty;
    /// <summary>
    /// Holds the player's image index in the image list.
    /// </summary>
    public int gameImage = 0;
    /// <summary>
    /// Holds the player's picture Color index of the color list.
    /// </summary>
    public int gameColor = 0;

    /// <summary>
    /// Holds the player's experience points.
    /// </summary>
    public int xp = 0;
    /// <summary>
    /// Holds the player's level.
    /// </summary>
    public int level = 0;

    /// <summary>
    /// Define the powers array.
    /// </summary>
    public int[] powers = new int[System.Enum.GetValues(typeof(Elemental)).Length];

    /// <summary>
    /// Define the energy array.
    /// </summary>
    public int[] energy = new int[3];

    /// <summary>
    /// Define the selected cards array.
    /// </summary>
    public string[] selCardIds = new string[3];

    /// <summary>
    /// Define if the PVP is enabled.
    /// </summary>
    public int pvpEnabled = 0;

    /// <summary>
    /// Holds the player's victories.
    /// </summary>
    public int pvpV = 0;

    /// <summary>
    /// Holds the player's defeats.
    /// </summary>
    public int pvpD = 0;
    /// <summary>
    /// Holds the player's score.
    /// </summary>
    public int pvpL = 0;

    /// <summary>
    /// Holds the player's match address.
    /// </summary>
    public string pvpAddr = string.Empty;
    /// <summary>
    /// Holds the player's matchId.
    /// </summary>
    public string pvpId = string.Empty;
    /// <summary>
    /// Holds the player's match status.
    /// </summary>
    public int pvpStatus = -1;

    // Helpers
    private int m_lastXPToPlayerLevelValue = -1;
    /// <summary>
    /// One-entry cache for ConvertXPToPlayerLevel, keyed on the last XP value asked for; -1 means
    /// nothing cached yet.
    /// </summary>
    private int m_lastXPToPlayerLevelResult = -1;

    // Constructor
    public PlayerInfo()
    {
        // "0" marks an empty card slot; GetSelCardCount depends on this.
        for (int i = 0; i < selCardIds.Length; ++i)
            selCardIds[i] = "0";
    }

    // Constructor overload
    public PlayerInfo(string fbId, string gameName, int gameImage, int gameColor) : this()
    {
        this.fbId = fbId;
        this.gameName = gameName;
        this.gameImage = gameImage;
        this.gameColor = gameColor;
    }

    // Constructor overload
    public PlayerInfo(string token, string fbId, string gameName, int gameImage, int gameColor, int xp, int level, string pvpId, int pvpV, int pvpD, int pvpL) : this(fbId, gameName, gameImage, gameColor)
    {
        this.token = token;
        this.xp = xp;
        this.level = level;
        this.pvpId = pvpId;
        this.pvpV = pvpV;
        this.pvpD = pvpD;
        this.pvpL = pvpL;
    }

    /// <summary>
    /// Returns the amount of level ups available.
    /// </summary>
    /// <returns>Available level ups.</returns>
    public int LevelUpsAvail()
    {
        // Level ups are the gap between the level the XP earns and the stored level, never
        // negative, and none at the cap.
        return (level < m_maxPlayerLevel) ? Mathf.Max(0, ConvertXPToPlayerLevel(xp) - level) : 0;
    }

    public void LevelUp()
    {
        // Raises one level at a time and never passes the cap.
        level = Mathf.Min(level + 1, m_maxPlayerLevel);
    }

    /// <summary>
    /// Returns the selected cards Id.
    /// </summary>
    /// <returns>The selected cards Id as a string.</returns>
    public string GetSelCardIds()
    {
        // Example: slots "5","0","7" give "5,0,7".
        string result = string.Empty;

        for (int i = 0; i < selCardIds.Length; ++i)
            result += (i > 0) ? "," + selCardIds[i] : selCardIds[i];

        return result;
    }

    /// <summary>
    /// Returns the selected cards count.
    /// </summary>
    /// <returns>The selected cards count.</returns>
    public int GetSelCardCount()
    {
        int numCards = 0;

        for (int i = 0; i < selCardIds.Length; ++i)
        {
            if (selCardIds[i] != "0")
                numCards++;
        }

        return numCards;
    }

    /// <summary>
    /// Returns the card Id in a selected index.
    /// </summary>
    /// <param name="index">Index of the selected array.</param>
    /// <returns>The cards Id using the index.</returns>
    public string GetSelCardId(int index)
    {
        return selCardIds[index];
    }

    /// <summary>
    /// Modifies the card Id in a selected index.
    /// </summary>
    /// <param name="index">Index of the selected array.</param>
    /// <param name="cardId">Sets the card Id in the selected index.</param>
    public void SetSelCardId(int index, string cardId)
    {
        selCardIds[index] = cardId;
    }

    /// <summary>
    /// Gets the amount it takes for the player to LevelUp, from 0 to 1.
    /// </summary>
    /// <returns>Amount it takes for the player to LevelUp.</returns>
    public float GetAmountToNextPlayerLevelUp()
    {
        float amount = 1.0f;

        if (level < m_maxPlayerLevel)
        {
            int totalXPFromLevel = ConvertPlayerLevelToXP(level);
            int nextTotalXPFromLevel = ConvertPlayerLevelToXP(level + 1);
            
            // Fraction of the way from the current level's total XP to the next level's, clamped
            // so stale or excess XP stays within 0 to 1.
            amount = Mathf.Clamp(((float)(xp - totalXPFromLevel)) / ((float)(nextTotalXPFromLevel - totalXPFromLevel)), 0f, 1f);
        }

        return amount;
    }

    /// <summary>
    /// Converts the player's level to Experience points.
    /// </summary>
    /// <param name="playerLevel">Defines the player Level.</param>
    /// <returns>Returns the player's level in Experience points.</returns>
    private int ConvertPlayerLevelToXP(int playerLevel)
    {
        // Cumulative XP needed to reach a level. Example: level 2 = 150 + 156.6 = 306.6, floored
        // to 306. Level 0 or below needs 0.
        if (playerLevel > 0)
        {
            if (playerLevel > m_maxPlayerLevel)
                playerLevel = m_maxPlayerLevel;

            double calc = m_xpMinValue;
            double result = calc;

            // The first level's cost is already in result, so only levels 2 and up are added here.
            for (int i = 0; i < playerLevel - 1; ++i)
            {
                calc = calc * m_xpExpCurve;

                if (calc > m_xpMaxGap)
                    calc = m_xpMaxGap;

                result += calc;
            }

            return (int)Math.Floor(result);
        }
        else
            return 0;
    }

    /// <summary>
    /// Converts Experience points to player's level.
    /// </summary>
    /// <param name="xp">Defines the player Experience points.</param>
    /// <returns>Returns the Experience points in player's levels.</returns>
    private int ConvertXPToPlayerLevel(int xp)
    {
        // Only the argument is compared, so the cached result stays right because the curve
        // constants never change.
        if (m_lastXPToPlayerLevelValue == xp)
            return m_lastXPToPlayerLevelResult;

        m_lastXPToPlayerLevelValue = xp;

        double calc = (double)xp;
        double xpNextLevel = m_xpMinValue;
        int result = 0;

        // Strictly greater: XP exactly equal to a level's cost does not reach it. Example: 306 XP
        // gives level 1, 307 gives level 2.
        while (calc > xpNextLevel)
        {
            calc -= xpNextLevel;
            xpNextLevel = xpNextLevel * m_xpExpCurve;

            if (xpNextLevel > m_xpMaxGap)
                xpNextLevel = m_xpMaxGap;

            result++;

            // Stops at the level cap so large XP cannot count past it.
            if (result == m_maxPlayerLevel)
                break;
        }

        m_lastXPToPlayerLevelResult = result;

        return result;
    }

    /// <summary>
    /// Returns the facebook user structure.
    /// </summary>
    /// <returns>Returns the facebook user, <c>null</c> if it has no Id.</returns>
    public ManagerFacebook.User GetFbUser()
    {
        // The cached user is refreshed from the current fields so a later rename or id change
        // shows through.
        if (m_fbUser != null)
        {
            m_fbUser.m_fbId = fbId;
            m_fbUser.m_name = gameName;
        }
        else
            m_fbUser = new ManagerFacebook.User(fbId, gameName);

		// An empty Facebook id returns null, though the cached object is kept.
		return (m_fbUser.m_fbId.Length > 0) ? m_fbUser : null;
    }
}
