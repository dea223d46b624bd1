/*
 * Shared constants and small helpers: platform and version strings sent with analytics, round and
 * PvP timeouts, Unity layer and scene indices, language tables and billing product ids. It also
 * creates a random per-install identifier once and keeps it in PlayerPrefs.
 */
using UnityEngine;
using System;
using System.Text;

public static class g_Globals
{
    /// <summary>
    /// Each name is used as written, through ToString, as the last part of a product id.
    /// </summary>
    public enum ProductName
    {
        tokens1,
        tokens2,
        tokens3,
        tokens4,
        tokens5
    };

    /// <summary>
    /// GameData.GetFirebaseParams sends these as the plt and ver parameters.
    /// </summary>
    public const string m_gamePlatform = "Android";
    public const string m_gameVersion = "1.5";
    public const string m_gameName    = "Starlit Archery Club";

    public const string m_gameBundleId  = "com.dratalor.starlit.archery";
    public const string m_gameAppleId   = "APPLE_APP_ID";
    public const string m_fbAppShareLink = "https://fb.me/FB_APP_LINK_ID";
    public static bool m_comboHelpEnabled = true;
    /// <summary>
    /// Both ids are boss stages according to UnlockableStage.IsBossStage.
    /// </summary>
    public static string[] m_availableChallenges = new string[] { "L008", "L011" };

    public const float m_roundSeconds = 30f;
    public const float m_pvpSendingTimeoutSeconds = 30f;
    public const float m_pvpReceivingTimeoutSeconds = 20f;

    public const int m_gameMaxCardTypes = 5;

    /// <summary>
    /// Unity layer indices, so they must match the project's layer settings. Unity allows layers 0
    /// to 31, and 5 is its built-in UI layer.
    /// </summary>
    public const int m_layerUI = 5;
    public const int m_layerTarget = 8;
    public const int m_layerWall = 9;
    public const int m_layerBonus = 10;
    public const int m_layerCharacters = 11;
    public const int m_layerBonusCollector = 12;
    public const int m_layerEnemy = 13;
    public const int m_layerWallEnemy = 14;
    public const int m_layerBlock = 15;
    public const int m_layerDrums = 16;
    public const int m_layerUIFront = 17;
    public const int m_layerWarp = 19;
    public const int m_layerWallTop = 20;
    public const int m_layerWallBottom = 21;
    public const int m_layerArcher = 22;
    public const int m_layerTargetPlace = 25;
    public const int m_layerWallWarp = 26;

    /// <summary>
    /// Build indexes of the unity scenes
    /// </summary>
    public const int m_sceneSplash = 0;
    public const int m_sceneMainMenu = 1;

    public const int m_languagesCount = 10;

    public static string[] m_availableLanguages = new string[]{ 
        "English","Portuguese","Spanish","German","French","Italian","Russian","Korean","ChineseSimplified","Japanese",
        "Dutch","Polish","Swedish","Turkish","Arabic","Indonesian"};

    /// <summary>
    /// Matches m_availableLanguages by index: the first language uses a comma and every other
    /// language uses a period.
    /// </summary>
    public static char[] m_languageNumberSep = new char[]{
        ',','.','.','.','.','.','.','.','.','.','.','.','.','.','.','.' };

    public const string m_storeId = "G";

    public const string m_billingVersion = "v1";
    /// <summary>
    /// Every product id is this base plus "." and a product name.
    /// </summary>
    public const string m_billingBaseURL = "com.dratalor.starlit.archery" + "." + m_billingVersion;

    /// <summary>
    /// Returns 32 random lowercase hex characters. They are generated on the first call and saved
    /// under the "mdid" key, and later calls return the saved value. Clearing PlayerPrefs produces
    /// a new id.
    /// </summary>
    public static string MyGetDeviceUniqueIdentifier()
    {
        string mUid = string.Empty;
        if (PlayerPrefs.HasKey("mdid"))
        {
            mUid = PlayerPrefs.GetString("mdid", mUid);
        }
        else
        {
            const string list = "0123456789abcdef";
            for(int i = 0; i < 32; ++i)
            {
                mUid += list[UnityEngine.Random.Range(0, list.Length)];
            }
            PlayerPrefs.SetString("mdid", mUid);
            PlayerPrefs.Save();
        }

        Console.Log("mUId: " + mUid);
        return mUid;
    }

    /// <summary>
    /// For example, ProductName.tokens2 gives m_billingBaseURL followed by ".tokens2".
    /// </summary>
    public static string GetProductId(string pn)
    {
        return m_billingBaseURL + "." + pn;
    }

    public static string GetProductId(g_Globals.ProductName pn)
    {
        return GetProductId(pn.ToString());
    }

}
