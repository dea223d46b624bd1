/*
 * Game tuning values: economy counts, drop chances, miss odds, thresholds and board sizes, each
 * with a default. Only AskForDownloadNewVersion does any work, comparing the running version with
 * latestGameVersion; every other method returns a field unchanged.
 */
using System;
using UnityEngine;

/// <summary>
/// The class that holds the game variables.
/// </summary>
[System.Serializable]
public class GameVars
{
    /// <summary>
    /// Defines the latest version of the game which is used to check if the game is updated.
    /// </summary>
    public string latestGameVersion = "1.5";

    /// <summary>
    /// The ints from here down to gameExtraEnergyPerLevel default to zero, unlike the tuning values
    /// further down, which carry non-zero defaults.
    /// </summary>
    public int newCardsBonus = 0;

    public int seedsToPlant = 0;

    public int seedsCollectMin = 0;
    public int seedsCollectMax = 0;

    public int seedsTimeToCollect = 0;

    public int powerExtraSeconds = 0;

    public int maxStickersPerMatch = 0;
    public int maxKeysPerMatch = 0;

    public int keysToOpenChest = 0;

    public int cardsPerChest = 0;

    public int gameMinEnergy = 0;
    public int gameMaxEnergy = 0;
    public int gameExtraEnergyPerLevel = 0;

    /// <summary>
    /// Defines the data structure related to the cards Cooldown.
    /// </summary>
    public CardsCooldown cardsCooldown = new CardsCooldown();
    /// <summary>
    /// Defines the data structure related to the level to ask for review.
    /// </summary>
    public string askForReviewLevel = string.Empty;

    public int maxHourglassCount = 2;
    public int maxFlowersCount = 2;
    public int maxStonesCount = 3;
    public int maxBubblesCount = 3;

    public float chanceStone = 0.0625f; // 1/16
    public float chanceFlower = 0.05f; // 1/20
    public float chanceSticker = 0.0125f; // 1/80
    public float chanceKey = 0.0125f; // 1/80

    public float aimThreshold = 0.6f;

    public float missComboChance = 0.5f;
    public float missColorChance = 0.6f;
    public float missAimingChance = 0.5f;

    public float missAngleAmount = 5;

    public float minThresholdEasy = 0.2f;
    public float minThresholdHard = 0.4f;
    public float maxThresholdEasy  = 0.5f;
    public float maxThresholdHard = 1f;

    public int boardNumPiecesSmall = 35;
    public int boardNumPiecesBig = 70;
    public float powerScaleBoardSmall = 8;
    public float powerScaleBoardBig = 20;

    public float ignorePowersChance = 0.5f;

    public float waitActionAckSeconds = 2f;

    public int maxBoardSamples = 10;

    // Check if the game version of the user is old.
    public bool AskForDownloadNewVersion()
    {
        // Both strings are parsed as decimal numbers using the current culture's format. For
        // example, running 1.4 against latest 1.5 returns true, and equal versions return false.
        try
        {
            double currentVersion = Convert.ToDouble(g_Globals.m_gameVersion);
            double latestVersion = Convert.ToDouble(latestGameVersion);
            return (latestVersion > currentVersion);
        }
        catch (Exception)
        {
            // A version string that does not parse as a number makes this report that no download
            // is needed.
            return false;
        }
    }

    /// <summary>
    /// None of these getters clamp or validate, so whatever value the field holds reaches callers
    /// as is.
    /// </summary>
    public float GetAimThreshold()
    {
        return aimThreshold;
    }

    public float GetMissComboChance()
    {
        return missComboChance;
    }

    public float GetMissColorChance()
    {
        return missColorChance;
    }

    public float GetMissAimingChance()
    {
        return missAimingChance;
    }

    public float GetMissAngleAmount()
    {
        return missAngleAmount;
    }

    public float GetMinThresholdEasy()
    {
        return minThresholdEasy;
    }

    public float GetMinThresholdHard()
    {
        return minThresholdHard;
    }

    public float GetMaxThresholdEasy()
    {
        return maxThresholdEasy;
    }

    public float GetMaxThresholdHard()
    {
        return maxThresholdHard;
    }

    /// <summary>
    /// The piece counts are stored as int but returned as float, so 35 comes back as 35f.
    /// </summary>
    public float GetBoardNumPiecesSmall()
    {
        return boardNumPiecesSmall;
    }

    public float GetBoardNumPiecesBig()
    {
        return boardNumPiecesBig;
    }

    public float GetPowerScaleBoardSmall()
    {
        return powerScaleBoardSmall;
    }

    public float GetPowerScaleBoardBig()
    {
        return powerScaleBoardBig;
    }

    public float GetIgnorePowersChance()
    {
        return ignorePowersChance;
    }
}
