/*
 * Static helpers used across the game: frame-step smoothing of numbers, vectors, quaternions and
 * colors, text parsing, number and time formatting, timestamps, scene-hierarchy searches, layer
 * propagation, random tokens, list shuffling and a stored last error code. Each smoothing helper
 * moves the value a time- and speed-based fraction of the way toward the target, and all except
 * the quaternion and color ones snap to the target once close enough. The shuffle uses one shared
 * generator, and the error text reads the login id from PlayerProfile.gameData.
 */
using System.Collections;
using System.Collections.Generic;
using Common.Cryptography;
using Troschuetz.Random;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class g_Misc
{
    public static float InterpolPoints(float cur, float tgt, float speed, float dt, float minPoints = 1f)
    {
        // The step fraction is min(dt, 0.033333335)×speed, capped at 1, so a long frame cannot
        // overshoot. With cur 0, tgt 100 and speed 10, dt 0.016 gives a fraction of 0.16 and cur
        // 16, while dt 0.5 is capped to give 0.333 and cur 33.3. Within minPoints of the target
        // the value snaps to it, ending the ever-shrinking approach.
        cur += (tgt - cur) * Mathf.Min(1.0f, Mathf.Min(dt, 0.033333335f) * speed);
        if (Mathf.Abs(tgt - cur) < minPoints)
        {
            cur = tgt;
        }
        return cur;
    }

    public static double InterpolPoints(double cur, double tgt, float speed, float dt, float minPoints)
    {
        cur += (tgt - cur) * Mathf.Min(1.0f, Mathf.Min(dt, 0.033333335f) * speed);
        if (System.Math.Abs(tgt - cur) < minPoints)
        {
            cur = tgt;
        }
        return cur;
    }


    public static float InterpolReal(float cur, float tgt, float speed, float dt, float minValue)
    {
        cur += (tgt - cur) * Mathf.Min(1.0f, Mathf.Min(dt, 0.033333335f) * speed);
        if (Mathf.Abs(tgt - cur) < minValue)
        {
            cur = tgt;
        }
        return cur;
    }

    public static float InterpolReal(float cur, float tgt, float speed, float dt)
    {
        return InterpolReal(cur, tgt, speed, dt, 0.01f);
    }

    public static float InterpolRealWithTime(float cur, float tgt, float speed)
    {
        return InterpolReal(cur, tgt, speed, Time.deltaTime, 0.01f);
    }

    public static float InterpolRealWithFixedTime(float cur, float tgt, float speed)
    {
        return InterpolReal(cur, tgt, speed, Time.fixedDeltaTime, 0.01f);
    }

    public static Vector3 InterpolVector3(Vector3 cur, Vector3 tgt, float speed, float dt, out float dist)
    {
        cur += (tgt - cur) * Mathf.Min(1.0f, Mathf.Min(dt, 0.033333335f) * speed);
        // dist is measured before the snap, so after a snap the caller still sees the small
        // remaining distance rather than 0.
        dist = Vector3.Distance(tgt, cur);
        if (dist < 0.01f)
        {
            cur = tgt;
        }
        return cur;
    }

    public static Vector3 InterpolVector3(Vector3 cur, Vector3 tgt, float speed, float dt, float minDist)
    {
        cur += (tgt - cur) * Mathf.Min(1.0f, Mathf.Min(dt, 0.033333335f) * speed);
        float dist = Vector3.Distance(tgt, cur);
        if (dist < minDist)
        {
            cur = tgt;
        }
        return cur;
    }

    public static Vector3 InterpolVector3WithTime(Vector3 cur, Vector3 tgt, float speed, out float dist)
    {
        cur += (tgt - cur) * Mathf.Min(1.0f, Mathf.Min(Time.deltaTime, 0.033333335f) * speed);
        dist = Vector3.Distance(tgt, cur);
        if (dist < 0.01f)
        {
            cur = tgt;
        }
        return cur;
    }

    public static Quaternion InterpolQuaternionWithTime(Quaternion cur, Quaternion tgt, float speed)
    {
        return Quaternion.Lerp(cur, tgt, Mathf.Clamp(Mathf.Min(Time.deltaTime, 0.033333335f) * speed, 0.0f, 1.0f));
    }

    public static Vector3 InterpolVector3WithFixedTime(Vector3 cur, Vector3 tgt, float speed, out float dist)
    {
        cur += (tgt - cur) * Mathf.Min(1.0f, Mathf.Min(Time.fixedDeltaTime, 0.033333335f) * speed);
        dist = Vector3.Distance(tgt, cur);
        if (dist < 0.01f)
        {
            cur = tgt;
        }
        return cur;
    }

    public static Color InterpolColorWithTime(Color cur, Color tgt, float speed)
    {
        cur += (tgt - cur) * Mathf.Min(1.0f, Mathf.Min(Time.deltaTime, 0.033333335f) * speed);
        return cur;
    }

    /// <summary>
    /// open and close are expected to be single characters, because the content starts one past
    /// open and the remainder resumes one past close. For "Hello [a,b] world" with '[', ']' and
    /// ',', it yields {"a","b"} and leaves "Hello  world". If either delimiter is missing, it
    /// returns false and leaves input and outParams unchanged.
    /// </summary>
    public static bool ParseParams(ref string input, string open, string close, char separator, ref string[] outParams)
    {
        int startIndex = input.IndexOf(open);
        if(startIndex >= 0)
        {
            int endIndex = input.IndexOf(close, (startIndex + 1));
            if (endIndex >= 0)
            {
                outParams = input.Substring(startIndex + 1, endIndex - startIndex - 1).Split(separator);
                if(endIndex < input.Length - 1)
                {
                    input = input.Substring(0, startIndex) + input.Substring(endIndex + 1);
                }
                else
                {
                    input = input.Substring(0, startIndex);
                }
                return true;
            }
            return false;
        }
        return false;
    }

    public static string PointsToString(int p, bool addPts = false)
    {
        string ptsString = p.ToString("#,##0");
        // "#,##0" groups thousands, giving 1234567 as "1,234,567" where the culture's group
        // separator is a comma. Commas are then replaced by the separator listed for the
        // configured language.
        if (g_Globals.m_languageNumberSep[PlayerProfile.gameData.config.GetLanguageIndex()] != ',')
        {
            ptsString = ptsString.Replace(',', g_Globals.m_languageNumberSep[PlayerProfile.gameData.config.GetLanguageIndex()]);
        }

        return ptsString;
    }

    public static string TimerToString(int time)
    {
        // time / 60 is integer division, so 125 gives m 2 and s 5, formatted "02m05s"; 45 gives
        // "45s".
        float m = time / 60;
        float s = time % 60;

        string resultString = string.Empty;
        if(Mathf.RoundToInt(m) > 0)
        {
            resultString = string.Format("{0:00}m{1:00}s", Mathf.Floor(m), Mathf.RoundToInt(s));
        }
        else
        {
            resultString = string.Format("{0:00}s", Mathf.RoundToInt(s));
        }

        return resultString;
    }

    public static int GetTimestampNow()
    {
        return GetTimestamp(System.DateTime.Now);
    }

    public static int GetTimestamp(System.DateTime date)
    {
        System.DateTime correctDate = new System.DateTime(2015, 1, 1);
        // Counts seconds since the fixed reference date above, clamped to 0 for earlier dates;
        // GetTimestampNow passes local time.
        return Mathf.Max((int)(date - correctDate).TotalSeconds, 0);
    }

    public static T FindComponentInRoot<T>() where T : class
    {
        // Only components on the active scene's root objects are checked, not their children, and
        // the first match in root order wins.
        GameObject[] roots = SceneManager.GetActiveScene().GetRootGameObjects();
        foreach (GameObject g in roots)
        {
            T cmp = g.GetComponent<T>();
            if (cmp != null)
            {
                return cmp;
            }
        }

        return null;
    }

    public static Transform FindTransform(string name, Transform curr)
    {
        if (curr.name == name)
        {
            return curr;
        }

        // Passing true includes inactive objects. The array also contains curr itself, which is
        // why curr is skipped below.
        Transform[] childrenTrans = curr.GetComponentsInChildren<Transform>(true);
        foreach (Transform trans in childrenTrans)
        {
            if (trans != curr && trans.name == name)
            {
                return trans;
            }
        }

        foreach (Transform trans in childrenTrans)
        {
            if (trans != curr)
            {
                Transform search = FindTransform(name, trans);
                if (search != null)
                {
                    return search;
                }
            }
        }

        return null;
    }

    public static void SetLayer(this Transform trans, int layer)
    {
        trans.gameObject.layer = layer;
        // Enumerating a Transform yields its direct children, so the recursion covers the whole
        // hierarchy.
        foreach (Transform transform in trans)
        {
            SetLayer(transform, layer);
        }
    }

    public static string CreateToken(int length = 32)
    {
        string token = string.Empty;
        string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        int charAmount = chars.Length;
        for (int i = 0; i < length; i++)
        {
            // The int overload of Random.Range excludes its maximum, so each index falls from 0 to
            // 61; a length of 0 returns an empty string.
            token += chars[UnityEngine.Random.Range(0, charAmount)];
        }
        return token;
    }

    static StandardGenerator m_shuffleList = new StandardGenerator();
    /// <summary>
    /// This is a Fisher–Yates shuffle: each pass swaps position n with a random index from 0 to n
    /// inclusive, since Next excludes its bound. Lists of 0 or 1 items are left as they are.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        int n = list.Count;
        while (n > 1)
        {
            n--;
            int k = m_shuffleList.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    public static void HapticFeedback(HapticFeedbackType type)
    {
        if (!PlayerProfile.gameData.config.IsHapticOn())
            return;
    }

    static string m_lastErrorCode = string.Empty;
    public static void SetLastErrorMsg(string errCode)
    {
        m_lastErrorCode = errCode;
    }

    public static string GetLastErrorMsg()
    {
        // Returns an empty string until a non-empty code is set. After that it returns a suffix
        // holding the code, the login id and a fixed tag.
        return m_lastErrorCode.Length > 0 ? "\n\n(E:" + m_lastErrorCode + "/P:" + PlayerProfile.gameData.login.id +"/V:1.5)" : string.Empty;
    }
}
