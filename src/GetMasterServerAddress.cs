/*
 * Resolves the base address of the game's server at startup and keeps it in the static
 * m_serverBaseURL. On the first Update of the single kept instance, a coroutine decrypts a stored
 * URL, queries it, and AES-decrypts the reply with the fixed key string; a reply that decrypts is
 * also saved to PlayerPrefs. If the request errors, times out or returns data that will not
 * decrypt, the fallback decrypts the last saved reply, or the built-in default if none was saved.
 * A static pool of pending web requests, ticked from Update, fires each request's error callback
 * once its ten-second budget runs out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GetMasterServerAddress : MonoBehaviour
{
    /// <summary>
    /// The static methods start their coroutines on this instance, so it must exist before
    /// GetAddressFromMasterServer is called.
    /// </summary>
    public static GetMasterServerAddress m_instance = null;
    
    public const string m_masterServerAddressInfo = "MASTER_SERVER_ADDRESS_KEY";
    public static string m_masterServerURL = "ECQHU9mI8xUgX2e87/VE1FRJjoQ/3wip/9Lgwc4xjf7yDZsC10BFC0ROPdoIkuDZ"; // default
    public static string m_defaultBaseURL = "dOxo1FeLQzqN14nIXmpNQtMt5rsZSFrFGiulB4SIno27jVk3FZ29t9cLQLId4jdwn302NUVBPuIIsVlWXGMjCQ==";
    public static string m_serverBaseURL = string.Empty;
    private const float m_webRequestTimeOutSeconds = 10f;

    public delegate void WebReqErrorCallBack(int id);
    
    private class WebReq
    {
        public int m_id;
        public WWW m_req;
        public float m_timeOut;
        public WebReqErrorCallBack m_errorCallback;

        public WebReq(WWW req, float seconds, WebReqErrorCallBack errorCallback)
        {
            // Ids come from one counter shared by all requests, so each new request gets the next
            // integer, starting at 0.
            this.m_id = g_webReqPoolIdCounter;
            this.m_req = req;
            this.m_timeOut = seconds;
            this.m_errorCallback = errorCallback;
            g_webReqPoolIdCounter++;
        }

        private static int g_webReqPoolIdCounter = 0;
    }

    private static Dictionary<int, WebReq> m_webReqPool = new Dictionary<int, WebReq>();
    private static float m_updateTimer = 0;
    
    private bool m_firstUpdate = true;

    public void Awake()
    {
        // A second copy destroys its own GameObject at once, so m_instance stays on the first one
        // across scene loads.
        if (m_instance)
        {
            Object.DestroyImmediate(gameObject);
            return;
        }

        Object.DontDestroyOnLoad(gameObject);
        m_instance = this;
    }
    
    private void Start()
    {
    }

    private void OnDestroy()
    {
        if (m_instance == this)
        {
            m_instance = null;
        }
    }

    private void Update()
    {
        float dt = Time.deltaTime;

        // The query starts on the first frame rather than in Awake, and only once for this
        // instance.
        if (m_firstUpdate)
        {
            m_firstUpdate = false;
            GetMasterServerAddress.GetAddressFromMasterServer();
        }
        UpdateWebReqPool(dt);
    }

    public static void GetAddressFromMasterServer()
    {
        m_instance.StartCoroutine(GetMasterServerAddress.RequestAddressFromMasterServer());
    }

    public static void FallbackGetAddressFromMasterServer()
    {
        GetMasterServerAddress.SetAddressFromMasterServer(PlayerPrefs.GetString("sba", GetMasterServerAddress.m_defaultBaseURL));
    }
    
    public static bool SetAddressFromMasterServer(string data)
    {
        try
        {
            GetMasterServerAddress.m_serverBaseURL = Common.Cryptography.AES.Decrypt(data, m_masterServerAddressInfo, false);
            // The encrypted reply is saved only after it decrypts; the fallback later reads it
            // back from this key.
            PlayerPrefs.SetString("sba", data);
            return true;
        }
        catch (System.Exception)
        {
            // On failure the base URL is cleared, so callers see an empty address rather than a
            // stale one.
            GetMasterServerAddress.m_serverBaseURL = string.Empty;
            return false;
        }
    }
    
    public static void CallbackRequestAddressFromMasterServerError(int id)
    {
        Console.LogError("AddressFromMasterServer Time-out");
        GetMasterServerAddress.FallbackGetAddressFromMasterServer();
    }

    static IEnumerator RequestAddressFromMasterServer()
    {
        yield return null; // Allows the Adding of a WebRequest to the Pool - to finish initializing

        WWWForm form = new WWWForm();       
        
        // The query string carries a fixed game version and platform, each escaped for use in a
        // URL.
        string url = Common.Cryptography.AES.Decrypt(m_masterServerURL, m_masterServerAddressInfo, false) + "ms.php?&GV=" + WWW.EscapeURL("1.5") + "&GP=" + WWW.EscapeURL("Android");
        WWW www = new WWW(url);
        int webReqId = NewWebReq(www, CallbackRequestAddressFromMasterServerError);

        yield return www;

        WebReq webReq = GetWebReq(webReqId);

        // The entry is missing only if UpdateWebReqPool already timed it out and ran the error
        // callback, which also falls back.
        if (webReq == null)
        {
            Console.LogError("AddressFromMasterServer E00: Time-out");
            GetMasterServerAddress.FallbackGetAddressFromMasterServer();
            yield break;
        }
        // Removing the entry stops the pool from timing out a request that has already finished.
        DelWebReq(webReqId);

        // A null error string and an empty one both count as success.
        if (www.error != string.Empty && www.error != null)
        {
            Console.LogError("AddressFromMasterServer E01: " + www.error);
            GetMasterServerAddress.FallbackGetAddressFromMasterServer();
            yield break;
        }
        
        if(GetMasterServerAddress.SetAddressFromMasterServer(www.text))
        {
            
        }
        else
        {
            // Bad data, wrong server URL?
            Console.LogError("AddressFromMasterServer E02: " + www.error);
            GetMasterServerAddress.FallbackGetAddressFromMasterServer();
        }
        yield break;
    }
    
    private static int NewWebReq(WWW req, WebReqErrorCallBack errorCallback)
    {
        lock (m_webReqPool)
        {
            WebReq webReq = new WebReq(req, m_webRequestTimeOutSeconds, errorCallback);
            m_webReqPool[webReq.m_id] = webReq;
            return webReq.m_id;
        }
    }
    
    private static WebReq GetWebReq(int id)
    {
        lock (m_webReqPool)
        {
            WebReq webReq;

            if (!m_webReqPool.TryGetValue(id, out webReq))
            {
                return null;
            }
            return webReq;
        }
    }

    private static void DelWebReq(int id)
    {
        lock (m_webReqPool)
        {
            m_webReqPool.Remove(id);
        }
    }

    private static void UpdateWebReqPool(float dt)
    {
        List<int> delLst = new List<int>();

        lock (m_webReqPool)
        {
            foreach (KeyValuePair<int, WebReq> entry in m_webReqPool)
            {
                // Each frame subtracts its delta time. With the ten-second budget and 0.02-second
                // frames, a request expires after about 500 updates.
                entry.Value.m_timeOut -= dt;

                if (entry.Value.m_timeOut <= 0)
                {
                    if (entry.Value.m_errorCallback != null)
                    {
                        entry.Value.m_errorCallback(entry.Value.m_id);
                    }
                    // Keys are collected first and removed after the loop, because a Dictionary
                    // cannot be changed while it is being enumerated.
                    delLst.Add(entry.Key);
                }
            }

            foreach (int id in delLst)
            {
                m_webReqPool.Remove(id);
            }
        }
    }
}
