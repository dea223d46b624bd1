/*
 * Saves the player's login data locally in PlayerPrefs and in the cloud as a Play Games snapshot
 * through the Prime31 plugin. LoadGame tries the local save first and otherwise loads the
 * snapshot, authenticating first if needed. The plugin event handlers wired in the static
 * constructor finish that flow and report through the callback that LoadGame stored. Both stores
 * hold JSON encrypted with AES plus an MD5 check over the JSON, a suffix and the encrypted text.
 * m_didLoginOnce records that the callback has already reported a result.
 */
using UnityEngine;
using System;
using Common.Cryptography;

public delegate void SaveGameLoaded(bool success, bool hasLoggedIn);

public static class PlayerProfile
{
    static PlayerProfile()
    {
        gameData = new GameData();
        callbackSaveGameLoaded = null;
        m_didLoginOnce = false;

        Prime31.GPGManager.authenticationSucceededEvent += GPS_authenticationSucceededEvent;
        Prime31.GPGManager.authenticationFailedEvent += GPS_authenticationFailedEvent;
        Prime31.GPGManager.loadSnapshotSucceededEvent += GPS_loadSnapshotSucceededEvent;
        Prime31.GPGManager.loadSnapshotFailedEvent += GPS_loadSnapshotFailedEvent;
        Prime31.GPGManager.saveSnapshotSucceededEvent += GPS_saveSnapshotSucceededEvent;
        Prime31.GPGManager.saveSnapshotFailedEvent += GPS_saveSnapshotFailedEvent;
    }

    private static void GPS_authenticationSucceededEvent(string user_id)
    {
        Console.Log("GPS_authenticationSucceededEvent: " + user_id);
        // The "GGPS" flag makes LoadGame attempt silent sign-in on later launches; GPS_Logout
        // clears it.
        PlayerPrefs.SetInt("GGPS", 1);
        Prime31.PlayGameServices.loadSnapshot("PL");
    }

    private static void GPS_authenticationFailedEvent(string error)
    {
        Console.Log("GPS_authenticationFailedEvent: " + error);
        // Once the callback has reported, for example after a local load followed by a failed
        // silent sign-in, further authentication failures are only logged.
        if (!m_didLoginOnce)
        {
            // The handlers call the delegate without a null check, so LoadGame must have set it
            // before any plugin event arrives.
            callbackSaveGameLoaded(false, false);
            m_didLoginOnce = true;
        }
    }

    private static void GPS_loadSnapshotSucceededEvent(Prime31.GPGSnapshot snapshot)
    {
        string textData = System.Text.Encoding.UTF8.GetString(snapshot.snapshotData);
        if(textData != null)
        {
            string[] data = textData.Split(';');
            // SaveGame writes the payload as v and m joined by ';', so anything that does not
            // split into exactly two parts is rejected.
            if (data.Length == 2)
            {
                Console.Log("GPS_loadSnapshotSucceededEvent");
                string saveName = "PL";
                PlayerLogin login = StringToObject<PlayerLogin>(data[0], data[1], "<Utils.MiniJSON>" + saveName, saveName + "<System.Collections.Generic>", true);
                // This is computed before ApplySaveGame replaces gameData.login, so it is true
                // only when the cloud login differs from the one already in memory.
                bool hasLoggedIn = login != null && !gameData.login.IsEqual(login);
                if (login != null && ApplySaveGame(login))
                {
                    // Writes the accepted cloud data to PlayerPrefs only, without uploading it
                    // back.
                    SaveGame(false);
                    Console.Log("GPS_loadSnapshotSucceededEvent");
                    callbackSaveGameLoaded(true, hasLoggedIn);
                    m_didLoginOnce = true;
                }
                else
                {
                    Console.Log("GPS_loadSnapshotSucceededEvent, but with invalid data #1");
                    callbackSaveGameLoaded(false, false);
                    m_didLoginOnce = true;
                }
            }
            else
            {
                Console.Log("GPS_loadSnapshotSucceededEvent, but with invalid data #2");
                callbackSaveGameLoaded(false, false);
                m_didLoginOnce = true;
            }
        }
        else
        {
            Console.Log("GPS_loadSnapshotSucceededEvent, but with invalid data #3");
            callbackSaveGameLoaded(false, false);
            m_didLoginOnce = true;
        }
    }

    private static void GPS_saveSnapshotSucceededEvent()
    {
        Console.Log("GPS_saveSnapshotSucceededEvent");
    }

    private static void GPS_loadSnapshotFailedEvent(string error)
    {
        Console.Log("GPS_loadSnapshotFailedEvent: " + error);
        callbackSaveGameLoaded(false, false);
        m_didLoginOnce = true;
    }

    private static void GPS_saveSnapshotFailedEvent(string error)
    {
        Console.Log("GPS_saveSnapshotFailedEvent: " + error);
    }

    public static bool GPS_IsSignedIn()
    {
        return Prime31.PlayGameServices.isSignedIn();
    }

    public static void GPS_Login()
    {
        Prime31.PlayGameServices.authenticate();
    }

    public static void GPS_Logout()
    {
        PlayerPrefs.SetInt("GGPS", 0);
        Prime31.PlayGameServices.signOut();
    }

    public static void LoadGame(SaveGameLoaded callbackSaveGameLoaded)
    {
        string mn = string.Empty;

        string sn = "PL";
        PlayerProfile.callbackSaveGameLoaded = callbackSaveGameLoaded;

        // mn is empty, so the PlayerPrefs entries read are "PL_V" and "PL_M".
        PlayerLogin playerLogin = LoadFromPlayerPrefs<PlayerLogin>(mn + sn, true);
        if (ApplySaveGame(playerLogin))
        {
            // With a valid local save, the callback fires at once with hasLoggedIn false. A later
            // silent sign-in can still load the snapshot and fire the callback a second time.
            PlayerProfile.callbackSaveGameLoaded(true, false);
            m_didLoginOnce = true;

            if (PlayerPrefs.GetInt("GGPS", 0) > 0)
            {
                Prime31.PlayGameServices.attemptSilentAuthentication();
            }
        }
        else
        {
            playerLogin = null;
            if (Prime31.PlayGameServices.isSignedIn())
            {
                Prime31.PlayGameServices.loadSnapshot(sn);
            }
            else
            {
                Prime31.PlayGameServices.authenticate();
            }
        }
    }

    public static void SaveGame(bool cloudSave = true)
    {
        string mn = string.Empty;
        string sn = "PL";
        SaveToPlayerPrefs<PlayerLogin>(gameData.login, mn + sn, true);

        if (cloudSave)
        {
            string v;
            string m;
            ObjectToString<PlayerLogin>(gameData.login, out v, out m, "<Utils.MiniJSON>" + sn, sn + "<System.Collections.Generic>", true);

            if (Prime31.PlayGameServices.isSignedIn())
            {
                byte[] data = System.Text.Encoding.UTF8.GetBytes(v + ";" + m);
                // When snapshots conflict, the most recently modified one wins.
                Prime31.PlayGameServices.saveSnapshot(sn, true, data, "1.5", Prime31.GPGSnapshotConflictPolicy.MostRecentlyModified, 0L, -1L);
            }
        }
    }

    static bool ApplySaveGame(PlayerLogin playerLogin)
    {
        if (playerLogin != null && playerLogin.info != null)
        {
            gameData.login = playerLogin;
            return true;
        }
        else
        {
            // A rejected save also discards the in-memory data and leaves a fresh GameData.
            gameData = new GameData();
            return false;
        }
    }

    public static void ResetSave()
    {
        gameData = new GameData();
        // SaveGame defaults to cloudSave true, so the reset data is also uploaded when the player
        // is signed in.
        SaveGame();
    }

    public static void ObjectToString<T>(T obj, out string v, out string m, string p1, string p2, bool compress) where T : class
    {
        string jsonObj = JsonUtility.ToJson(obj);
        v = AES.Encrypt(jsonObj, p1, compress);
        m = MD5Wrapper.Md5Sum(jsonObj + p2 + v);
    }

    public static T StringToObject<T>(string v, string m, string p1, string p2, bool compress) where T : class
    {
        // The catch covers only the hash comparison and the JSON parsing, because AES.Decrypt runs
        // before the try. A hash mismatch or a parse exception yields null.
        string jsonObj = AES.Decrypt(v, p1, compress);
        try
        {
            if (m == MD5Wrapper.Md5Sum(jsonObj + p2 + v))
            {
                
                return JsonUtility.FromJson<T>(jsonObj);
            }
            else
            {
                return null;
            }
        }
        catch (System.Exception ex)
        {
            return null;
        }
    }

    public static void SaveToPlayerPrefs<T>(T obj, string key, bool compress) where T : class
    {
        string v;
        string m;
        // The local copy uses a different p1/p2 pair than the cloud snapshot, so strings from one
        // store do not verify under the other store's pair.
        ObjectToString<T>(obj, out v, out m, "<System.Runtime.Serialization>" + key, key + "<UnityEngine.UI>", compress);
        PlayerPrefs.SetString(key + "_V", v);
        PlayerPrefs.SetString(key + "_M", m);
    }

    public static T LoadFromPlayerPrefs<T>(string key, bool compress) where T : class
    {
        string pv = PlayerPrefs.GetString(key + "_V", string.Empty);
        string pm = PlayerPrefs.GetString(key + "_M", string.Empty);
        return StringToObject<T>(pv, pm, "<System.Runtime.Serialization>" + key, key + "<UnityEngine.UI>", compress);
    }

    public static GameData gameData;

    private static SaveGameLoaded callbackSaveGameLoaded;
    private static bool m_didLoginOnce;

    // Dummy packages
    private const string m_dp1 = "System.Runtime.Serialization";
    private const string m_dp2 = "UnityEngine.UI";
    private const string m_dp3 = "Utils.MiniJSON";
    private const string m_dp4 = "System.Collections.Generic";
}
