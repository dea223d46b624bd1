/*
 * Wraps the Facebook Unity SDK in a static state machine and adds a small cache for user profile
 * pictures. Public calls such as Init and LogIn store the caller's callbacks in static fields and
 * call EnterState, which sends the SDK request for that state. SDK callbacks then move on to the
 * next state, so a login runs LoggingIn, RetrievingPlayerInfo and RetrievingFriendsInfo, and ends
 * in Connected or Disconnected. Each frame the component polls the state and runs the picture
 * cache. The cache queues picture URLs, runs up to three coroutine loads at once and keeps decoded
 * images in a fixed pool of reused textures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Facebook.Unity;

/// <summary>
/// Unity component. Start connects the game's profile and rankings handlers to Init, and Update
/// moves the shared static state forward. Its two public fields set the size of the picture cache.
/// </summary>
public class ManagerFacebook : MonoBehaviour
{
	/// <summary>
	/// Facebook id and display name of the player or of a friend, built from Graph API responses.
	/// </summary>
	public class User
	{
		public string m_fbId;
		public string m_name;

		public User(string id, string name)
		{
			m_fbId = id;
			m_name = name;
		}

		/// <summary>
		/// Asks the cache for the Graph picture URL sized to the cache's texture width and height.
		/// For example, id 42 with 128x128 gives .../42/picture?width=128&amp;height=128. The
		/// result is null until a slot holds that picture, so callers must ask again on later
		/// frames.
		/// </summary>
		public Texture2D GetPictureTex2D()
		{
			Texture2D tex = g_FacebookUserPictureCache.RequestTexture("http://graph.facebook.com/" + m_fbId + "/picture?width=" + g_FacebookUserPictureCache.m_cachedTexWidth + "&height=" + g_FacebookUserPictureCache.m_cachedTexHeight);
			return tex;
		}
	}

	/// <summary>
	/// Null is the state before any Init and Error follows a failed SDK init. LoggingIn and the two
	/// Retrieving states together count as a login in progress.
	/// </summary>
	private enum State
	{
		Null,
		Initializing,
		LoggingIn,
		Connected,
		Disconnected,
		Error,
		RetrievingPlayerInfo,
		RetrievingFriendsInfo,
	}

    public static bool IsInitialized()
    {
        return FB.IsInitialized;
    }

    public static bool IsLoggedIn()
    {
        // Requires both an SDK session and the Connected state, so a valid SDK token is not enough
        // while player or friends info is still being fetched.
        return IsInitialized() && FB.IsLoggedIn && m_state == State.Connected;
    }

    public static bool IsLoggingIn()
    {
        // All three states count, so LogIn refuses to start a second login while the first is
        // still waiting on SDK callbacks.
        return m_state == State.LoggingIn || m_state == State.RetrievingPlayerInfo || m_state == State.RetrievingFriendsInfo;
    }

	/// <summary>
	/// Stores the five callbacks and starts SDK initialisation. Returns false and leaves the
	/// callbacks untouched when the SDK is already initialised or the state is anything other than
	/// Null or Error.
	/// </summary>
	public static bool Init(FacebookInitOk callbackOk,
							FacebookInitError callbackError,
							FacebookOnAppFocusChange callbackOnAppFocusChange,
							FacebookOnPlayerInfo callbackOnPlayerInfo,
							FacebookOnFriendsInfo callbackOnFriendsInfo)
	{
		if (FB.IsInitialized)
			return false;

        if (m_state != State.Null && m_state != State.Error)
            return false;
                        
        // The callbacks are stored before the SDK request goes out, so InitCallback finds them
        // set.
        m_callbackInitOk = callbackOk;
        m_callbackInitError = callbackError;
		m_callbackOnAppFocusChange = callbackOnAppFocusChange;
        m_callbackOnPlayerInfo = callbackOnPlayerInfo;
		m_callbackOnFriendsInfo = callbackOnFriendsInfo;

        EnterState(State.Initializing);

        return true;
	}	

	/// <summary>
	/// Refuses while the SDK holds a session or a login chain is running. The stored login
	/// callbacks fire only at the end of the whole chain, after friends info, or on a failure along
	/// the way.
	/// </summary>
	public static bool LogIn(FacebookLoginOk callbackOk, FacebookLoginError callbackError)
	{
		if (FB.IsLoggedIn || IsLoggingIn())
			return false;

        m_callbackLoginOk = callbackOk;
        m_callbackLoginError = callbackError;

        EnterState(State.LoggingIn);
		return true;
	}

	public static bool LogOut()
	{
		if (!IsLoggedIn())
			return false;

		// The SDK session is cleared first, and the state then changes at once instead of waiting
		// for UpdateState to notice the lost session.
		FB.LogOut();

		EnterState(State.Disconnected);
		return true;
	}

	/// <summary>
	/// Needs initialisation only, not a login. The SDK's value-to-sum argument is passed as null.
	/// </summary>
	public static bool LogAppEvent(string eventName, Dictionary<string, object> eventParams)
	{
		if (!IsInitialized())
			return false;
        
        FB.LogAppEvent(eventName, null, eventParams);
		return true;
	}

	/// <summary>
	/// Works only while logged in. The result arrives later in ShareCallback through the stored
	/// callbacks, and a second share started before then replaces them.
	/// </summary>
	public static bool ShareLink(string title,
								string desc,
								string contentURL,
								string imageURL,
								FacebookShareLinkOk callbackOk,
								FacebookShareLinkErrorOrCancel callbackError)
	{
		if (!IsLoggedIn())
			return false;

        m_callbackShareLinkOk = callbackOk;
        m_callbackShareLinkError = callbackError;

		// new Uri throws on a null, malformed or relative address, and by then the callbacks are
		// already stored, so both URLs must be absolute.
		Uri contentLinkUri = new Uri(contentURL);
		Uri imageLinkUri = new Uri(imageURL);

        FB.ShareLink(contentLinkUri,
					RemoveStringTags(title),
					RemoveStringTags(desc),
					imageLinkUri,
					ShareCallback);
		return true;
	}

	/// <summary>
	/// Follows the same steps as ShareLink: it requires a login, stores the callbacks, converts
	/// both URLs (which throws on bad input) and lets InviteCallback report the result.
	/// </summary>
	public static bool AppInvite(string appLinkURL,
								string previewImageURL,
								FacebookAppInviteOk callbackOk,
								FacebookAppInviteErrorOrCancel callbackError)
	{
		if (!IsLoggedIn())
			return false;

        m_callbackAppInviteOk = callbackOk;
        m_callbackAppInviteError = callbackError;

		Uri appLinkUri = new Uri(appLinkURL);
		Uri previewImageUri = new Uri(previewImageURL);

        FB.Mobile.AppInvite(appLinkUri, previewImageUri, InviteCallback);
		return true;
    }

    private void Start()
    {
        // Start must run before anything asks for a picture, because until then RequestTexture
        // returns null. One size is passed for both width and height, so pictures are square.
        g_FacebookUserPictureCache.Start(this, m_maxUserPicturesOnScreen, m_userPictureSizePixels, m_userPictureSizePixels);

        ManagerFacebook.Init(
            () => {
                Console.Log("ManagerFacebook.Init: OK.");
			},
            () => {
                Console.Log("ManagerFacebook.Init: Error.");
			},
            (bool focus) => {
                Console.Log("ManagerFacebook.Init: On focus change...");
			},
			(ManagerFacebook.User player) => {
                Console.Log("ManagerFacebook.Init: On player info....");
				// Copies the Facebook id and name into the profile and sends them to the server
				// only when the id differs from the stored one and the game already has a login
				// id. The profile is saved only after the server confirms.
				if (player.m_fbId != PlayerProfile.gameData.info.fbId && PlayerProfile.gameData.login.id.Length > 0)
				{
					PlayerProfile.gameData.info.fbId = player.m_fbId;
					PlayerProfile.gameData.info.gameName = player.m_name;

					ManagerNetwork.instance.m_clientPlayerProfile.SetPlayerInfo(
						PlayerProfile.gameData.login.id,
						PlayerProfile.gameData.login.passcode,
						PlayerProfile.gameData.info,
						() => {
							Console.Log("SetPlayerInfo: OK.");
                            
                            PlayerProfile.SaveGame(true);
						},
						(string errorCode) => {
							Console.Log("SetPlayerInfo: Error = " + errorCode);
						},
						3, string.Empty);
				}
			},
			(List<ManagerFacebook.User> friends) => {
				// Replaces the profile's friend list with this fetch before the ranking entries
				// are marked.
				PlayerProfile.gameData.fbFriends = friends;

				// Track friends we do not have in current rankings list and force an update.
				// Check is a bit lazy as we only check for the first untracked friend...
				foreach (ManagerFacebook.User f in PlayerProfile.gameData.fbFriends)
				{
					bool found = false;
					foreach (PlayerInfoRankings iter in PlayerProfile.gameData.rankings)
					{
						if (iter.fbId == f.m_fbId)
						{
							iter.isFriend = true;
							found = true;
							break;
						}
					}

					// Reaching here stops the whole pass, so friends after the first one missing
					// from the rankings are not marked as friends until a later fetch.
					if (!found)
					{
						ManagerNetwork.m_refreshPlayerRankings = true;
						break;
					}
				}

                Console.Log("ManagerFacebook.Init: On friends info, " + friends.Count + " friend(s)...");
			});
    }

    private void Update()
    {
        // The state is polled before the cache runs. The frame time also counts down the cache's
        // lockout timer for failed URLs.
        UpdateState(Time.deltaTime);
        
        g_FacebookUserPictureCache.Update(Time.deltaTime);
    }

    /// <summary>
    /// Entering the current state again is ignored, so each state's SDK request is sent once per
    /// entry. LeaveState runs while m_state still holds the old state, and the log prints the state
    /// being left because m_state is assigned afterwards.
    /// </summary>
    private static void EnterState(State nextState)
    {
        if (nextState == m_state)
            return;

        LeaveState(nextState);

        Console.Log("Facebook EnterState: " + m_state.ToString());

        m_state = nextState;

        switch (m_state)
        {
            case State.Initializing:
                
                // When the SDK is already up, only the app activation is reported. InitCallback
                // does not run, so the init callbacks do not fire.
                if (!FB.IsInitialized)
                {
                    FB.Init(InitCallback, OnHideUnity);
                }
                else
                {
                    FB.ActivateApp();
                }
                break;

            case State.LoggingIn:
                List<string> permissions = new List<string> { "public_profile", "email", "user_friends" };
                // The SDK reports the result of this login in AuthCallback.
                FB.LogInWithReadPermissions(permissions, AuthCallback);
                break;

            case State.Connected:
                break;

            case State.Disconnected:
                break;

            case State.Error:
                break;

            case State.RetrievingPlayerInfo:
                // The Graph /me request returns id and name by default, and PlayerInfoResult reads
                // both.
                FB.API("/me", HttpMethod.GET, PlayerInfoResult);
                break;

			case State.RetrievingFriendsInfo:
				// The large limit is meant to fit the whole list in one response, since
				// FriendsInfoResult reads no paging links.
				FB.API("/me/friends?fields=id,installed,name&limit=10000", HttpMethod.GET, FriendsInfoResult);
				break;
        }
    }

    /// <summary>
    /// Every case is empty. EnterState calls this with the old state still current.
    /// </summary>
    private static void LeaveState(State nextState)
    {
        switch (m_state)
        {
            case State.Initializing:
                break;
            case State.LoggingIn:
                break;
            case State.Connected:
                break;
            case State.Disconnected:
                break;
            case State.Error:
                break;
            case State.RetrievingPlayerInfo:
                break;
            case State.RetrievingFriendsInfo:
                break;
        }
    }

    private static void UpdateState(float dt)
    {
        // Only Connected does any work: it notices a session that ended without LogOut and moves
        // to Disconnected.
        switch (m_state)
        {
            case State.Initializing:
                break;

            case State.LoggingIn:
                break;

            case State.Connected:
                if (!FB.IsLoggedIn)
                    EnterState(State.Disconnected);
                break;

            case State.Disconnected:
                break;

            case State.Error:
                break;

            case State.RetrievingPlayerInfo:
                break;

			case State.RetrievingFriendsInfo:
				break;
		}
    }

    private static void InitCallback()
    {
        // A session restored from a still-valid token goes straight to fetching player info
        // without LogIn. The login callbacks are cleared so handlers from an earlier LogIn cannot
        // fire for this chain. The init callback runs after the state change, so IsLoggingIn is
        // already true inside it.
        if (FB.IsInitialized)
        {
            FB.ActivateApp();

            // Facebook is logged in because the auth was still valid.
            if (FB.IsLoggedIn)
            {
                m_callbackLoginOk = null;
                m_callbackLoginError = null;
                EnterState(State.RetrievingPlayerInfo);
            }
            else
            {
                EnterState(State.Disconnected);
            }

            if (m_callbackInitOk != null)
                m_callbackInitOk();
        }
        else
        {
            // Error lets Init be called again.
            EnterState(State.Error);
            if (m_callbackInitError != null)
                m_callbackInitError();
        }
    }

    private static void OnHideUnity(bool isGameShown)
    {
        // Invoked without a null check, so Init must be given a focus callback.
        m_callbackOnAppFocusChange(isGameShown);
    }

    /// <summary>
    /// Reads FB.IsLoggedIn rather than the result object. Success fires nothing yet because the
    /// chain still has to fetch player and friends info. Failure clears the SDK session and fires
    /// only the login error callback.
    /// </summary>
    private static void AuthCallback(ILoginResult result)
    {
        if (FB.IsLoggedIn)
        {
            EnterState(State.RetrievingPlayerInfo);
        }
        else
        {
            FB.LogOut();

            EnterState(State.Disconnected);

            if (m_callbackLoginError != null)
                m_callbackLoginError();
        }
    }

    /// <summary>
    /// Accepts a response that is non-empty, has no error, was not cancelled and holds both id and
    /// name. The state moves on first, so the friends request is already sent when the game's
    /// player handler runs.
    /// </summary>
    private static void PlayerInfoResult(IResult result)
    {
        if (result != null &&
            !string.IsNullOrEmpty (result.RawResult) &&
            string.IsNullOrEmpty (result.Error) &&
            !result.Cancelled)
        {
            var dict = result.ResultDictionary;
            if (dict ["id"] != null && dict["name"] != null)
            {
                EnterState(State.RetrievingFriendsInfo);

				if (m_callbackOnPlayerInfo != null)
                    m_callbackOnPlayerInfo(new User(dict["id"].ToString(), dict["name"].ToString()));
                return;
            }
        }

		// Either the request fails or data is bad.
		// Just drop the login and wait for the next manual retry...
		if (m_callbackLoginError != null)
        {
        	m_callbackLoginError();
        }

		// Dropping the SDK session keeps a later LogIn from being refused because FB.IsLoggedIn is
		// still true.
		FB.LogOut();
        EnterState(State.Disconnected);
    }

    /// <summary>
    /// Builds the friend list from the data array and keeps an entry when it has installed, id and
    /// name keys. The state becomes Connected before the callbacks, so IsLoggedIn is true inside
    /// them. The friends callback runs before the login-ok callback.
    /// </summary>
    private static void FriendsInfoResult(IResult result)
    {
        if (result != null &&
            !string.IsNullOrEmpty(result.RawResult) &&
            string.IsNullOrEmpty(result.Error) &&
            !result.Cancelled)
        {
            var dict = result.ResultDictionary;
            if (dict.ContainsKey("data"))
            {
                IList dataDict = (IList)dict["data"];
                if (dataDict != null)
                {
                    List<User> friendsArray = new List<User>();

                    // Each element is read as a dictionary keyed by field name.
                    foreach (IDictionary iter in dataDict)
                    {
                        if (iter.Contains("installed") && iter.Contains("id") && iter.Contains("name"))
                        {
                            friendsArray.Add(new User(iter["id"].ToString(), iter["name"].ToString()));
                        }
                    }

                    EnterState(State.Connected);

					if (m_callbackOnFriendsInfo != null)
						m_callbackOnFriendsInfo(friendsArray);

					if (m_callbackLoginOk != null)
						m_callbackLoginOk();

					return;
                }
            }
        }

		// Either the request fails or data is bad.
		// Just drop the login and wait for the next manual retry....
		if (m_callbackLoginError != null)
        {
        	m_callbackLoginError();
        }

		FB.LogOut();
        EnterState(State.Disconnected);
    }

	/// <summary>
	/// Cancel and error both go to the error callback with the cancel flag set to match. Success
	/// passes the post id, or an empty string when the result carries none.
	/// </summary>
	private static void ShareCallback(IShareResult result)
	{
		if (result.Cancelled || !String.IsNullOrEmpty (result.Error))
		{
			if (m_callbackShareLinkError != null)
				m_callbackShareLinkError(result.Cancelled);
		}
		else if (!String.IsNullOrEmpty (result.PostId))
		{
			if (m_callbackShareLinkOk != null)
				m_callbackShareLinkOk(result.PostId);
		}
		else
		{
    		if (m_callbackShareLinkOk != null)
    			m_callbackShareLinkOk(String.Empty);
		}
	}

	/// <summary>
	/// Cancel and error both go to the error callback with the cancel flag. Any other result counts
	/// as sent.
	/// </summary>
	private static void InviteCallback(IAppInviteResult result)
	{
		if (result.Cancelled || !String.IsNullOrEmpty (result.Error))
		{
			if (m_callbackAppInviteError != null)
				m_callbackAppInviteError(result.Cancelled);
		}
		else
		{
    		if (m_callbackAppInviteOk != null)
    			m_callbackAppInviteOk();
		}
	}
    
    /// <summary>
    /// For example, "Hi&amp;nbsp;there" becomes "Hithere" and no space is put in.
    /// </summary>
    private static string RemoveStringTags(string text)
    {
        // Only the literal &nbsp; entity is removed; other markup is passed through unchanged.
        return text.Replace("&nbsp;", String.Empty);
    }

    /// <summary>
    /// Each callback is replaced by its public call and read later by the SDK callbacks. All are
    /// static, so every instance shares them.
    /// </summary>
    private static FacebookInitOk m_callbackInitOk = null;
	private static FacebookInitError m_callbackInitError = null;
	private static FacebookOnAppFocusChange m_callbackOnAppFocusChange = null;
	private static FacebookOnPlayerInfo m_callbackOnPlayerInfo = null;
	private static FacebookOnFriendsInfo m_callbackOnFriendsInfo = null;
    private static FacebookLoginOk m_callbackLoginOk = null;
	private static FacebookLoginError m_callbackLoginError = null;
	private static FacebookShareLinkOk m_callbackShareLinkOk = null;
	private static FacebookShareLinkErrorOrCancel m_callbackShareLinkError = null;
	private static FacebookAppInviteOk m_callbackAppInviteOk = null;
	private static FacebookAppInviteErrorOrCancel m_callbackAppInviteError = null;

	/// <summary>
	/// Starts at Null so the first Init passes its state check.
	/// </summary>
	private static State m_state = State.Null;

	/// <summary>
	/// Cache slot count and square picture size in pixels, passed to the cache in Start.
	/// </summary>
	public int m_maxUserPicturesOnScreen = 16;
	public int m_userPictureSizePixels = 128;
}


/// <summary>
/// A fixed pool of reused textures plus three URL lists for queued, running and recently failed
/// loads. The pool is filled by coroutines that run on the component passed to Start.
/// </summary>
internal static class g_FacebookUserPictureCache
{
	private class CachedTex
	{
		public Texture2D m_tex2D;
		public float m_timestamp;
		public string m_url;

		/// <summary>
		/// A slot with an empty url has never been filled. Its zero timestamp makes it the first
		/// pick for eviction, and because RequestTexture rejects empty URLs it never matches a
		/// lookup.
		/// </summary>
		public CachedTex(Texture2D tex2D)
		{
			m_tex2D = tex2D;
			m_timestamp = 0f;
			m_url = String.Empty;
		}
	}

	/// <summary>
	/// Upper limit on running DoRequest coroutines, kept by Update.
	/// </summary>
	public const int m_maxSimultaneousRequests = 3;

	/// <summary>
	/// Until this runs, RequestTexture, ForgetTexture and Update return early because
	/// m_monoBehaviour is null. The textures are allocated once here, and LoadImage later replaces
	/// their contents.
	/// </summary>
	public static void Start(MonoBehaviour mb, int maxTextureCache, int cachedTexWidth, int cachedTexHeight)
	{
		m_maxTextureCache = maxTextureCache;
		m_cachedTexWidth = cachedTexWidth;
		m_cachedTexHeight = cachedTexHeight;

        m_cachedTex2D = new CachedTex[m_maxTextureCache];
		m_monoBehaviour = mb;

		for (int i = 0; i < m_cachedTex2D.Length; i++)
		{
			m_cachedTex2D[i] = new CachedTex(new Texture2D(m_cachedTexWidth, m_cachedTexHeight, TextureFormat.DXT1, false));
		}
	}

    /// <summary>
    /// Moves URLs from the queue to the running list until three are running, and drops a queued
    /// URL that is already running. For example, queue [a,b,c,d] with nothing running starts a, b
    /// and c and leaves d for a later frame.
    /// </summary>
    public static void Update(float dt)
    {
        if (m_monoBehaviour == null)
            return;

		// Assume very few URL, so no need to bother about performance here.

        while (m_requestsRunning.Count < m_maxSimultaneousRequests)
        {
            if (m_requestsQueue.Count == 0)
                break;

            string url = m_requestsQueue[0];
            m_requestsQueue.RemoveAt(0);

            if (!m_requestsRunning.Contains(url))
            {
                m_requestsRunning.Add(url);
                m_monoBehaviour.StartCoroutine(DoRequest(url));
            }
        }

        // Each failure restarts the timer, so the whole error list is cleared 60 seconds after the
        // latest failure and every failed URL can be requested again at once.
        if (m_requestsErrorResetTimer > 0f)
        {
            m_requestsErrorResetTimer -= dt;
            if (m_requestsErrorResetTimer <= 0f)
                m_requestsError.Clear();
        }
    }

    /// <summary>
    /// On a hit it returns the slot's texture and refreshes its timestamp so eviction passes it
    /// over. On a miss it queues the URL unless it is already queued, running or locked out, and
    /// returns null. The returned texture belongs to a slot and is reloaded with another picture
    /// when that slot is evicted, so callers should request again rather than keep it.
    /// </summary>
    public static Texture2D RequestTexture(string url)
    {
        if (url == String.Empty || m_monoBehaviour == null)
            return null;

		for (int i = 0; i < m_cachedTex2D.Length; i++)
		{
			if (m_cachedTex2D[i].m_url == url)
			{
                // Keep this as recently used...
                m_cachedTex2D[i].m_timestamp = Time.time;
				return m_cachedTex2D[i].m_tex2D;
			}
		}

        if (!m_requestsQueue.Contains(url) && !m_requestsRunning.Contains(url) && !m_requestsError.Contains(url))
        {
			Console.Log("*** START REQUEST: " + url);
            m_requestsQueue.Add(url);
        }

		return null;
    }
    
    /// <summary>
    /// Removes the URL only while it is still waiting in the queue. Running loads and filled slots
    /// are left as they are.
    /// </summary>
    public static void ForgetTexture(string url)
    {
        if (url == String.Empty || m_monoBehaviour == null)
            return;

        if (m_requestsQueue.Contains(url))
        {
			Console.Log("*** REMOVE REQUEST: " + url);
			m_requestsQueue.Remove(url);
        }
    }

	/// <summary>
	/// Picks the slot with the smallest timestamp, and on a tie the lowest index wins because the
	/// comparison is strict. For example, timestamps [5, 0, 0] give index 1.
	/// </summary>
	private static int GetTexCacheIndex()
	{
		// Find least recently used.
		int index = 0;
		float timestamp = 0f;
		for (int i = 0; i < m_cachedTex2D.Length; i++)
		{
			if (i == 0 || m_cachedTex2D[i].m_timestamp < timestamp)
			{
				timestamp = m_cachedTex2D[i].m_timestamp;
				index = i;
			}
		}
		return index;
	}

	/// <summary>
	/// Tries three sources in order and stops at the first that decodes: a bundled Resources asset,
	/// a file in persistentDataPath saved by an earlier download, then the URL itself. The URL
	/// leaves the running list at the end, so it can be started again if it is requested again.
	/// </summary>
	private static IEnumerator DoRequest(string url)
    {
    	Console.Log("*** PERFORM REQUEST: " + url);

		string localImageFilename = Application.persistentDataPath + "/" + URLToLocalImageFilename(url);

		bool loaded = false;

		{
			// Try for a default image file in Resources.
			string localDefaultFilename = URLToLocalImageFilename(url);
			// Resources.Load takes a path without its extension, so everything from the last dot
			// onward is dropped.
			int i2 = localDefaultFilename.LastIndexOf(".");
			if (i2 >= 0)
				localDefaultFilename = localDefaultFilename.Substring(0, i2);
			
			// Loaded as a TextAsset so its raw bytes can be decoded with LoadImage.
			TextAsset asset = (TextAsset)Resources.Load(localDefaultFilename, typeof(TextAsset));
			if (asset != null)
			{
				Console.Log("*** DEFAULT FOUND: " + url);
				
				// A successful decode writes into the least recently used slot and replaces
				// whatever picture it held.
				int index = GetTexCacheIndex();
				if (m_cachedTex2D[index].m_tex2D.LoadImage(asset.bytes))
				{
					m_cachedTex2D[index].m_timestamp = Time.time;
					m_cachedTex2D[index].m_url = url;
					Console.Log("*** DEFAULT CONVERTED: " + url);
					loaded = true;
				}
				else
				{
					Console.Log("*** DEFAULT ERROR: LoadImage failed.");
				}
			}
		}

		if (!loaded)
		{
			// Try for a local image file first.
			if (File.Exists(localImageFilename))
			{
				byte[] buff = File.ReadAllBytes(localImageFilename);
				if (buff != null)
				{
					Console.Log("*** LOCAL CACHED: " + url);

					int index = GetTexCacheIndex();
					if (m_cachedTex2D[index].m_tex2D.LoadImage(buff))
					{
						m_cachedTex2D[index].m_timestamp = Time.time;
						m_cachedTex2D[index].m_url = url;
						Console.Log("*** LOCAL CONVERTED: " + url);
						loaded = true;
					}
					else
					{
						Console.Log("*** LOCAL ERROR: LoadImage failed.");
					}
				}
			}
		}

		// A URL on the error list skips the download even if it was queued before the failure.
		if (!loaded && !m_requestsError.Contains(url))
		{
			// Try for a remote request.
			WWW imageRequest = new WWW(url);

			// The coroutine waits here until the download ends. The URL stays in the running list
			// meanwhile and counts toward the limit of three.
			yield return imageRequest;
		
			if (String.IsNullOrEmpty(imageRequest.error) && imageRequest.bytes.Length > 0)
			{
				Console.Log("*** REMOTE ARRIVED: " + url);

				// The bytes are saved before decoding, so the next request for this URL is served
				// from disk.
				File.WriteAllBytes(localImageFilename, imageRequest.bytes);
				
				Console.Log("*** REMOTE SAVED: " + localImageFilename);
						
				int index = GetTexCacheIndex();
				if (m_cachedTex2D[index].m_tex2D.LoadImage(imageRequest.bytes))
				{
					m_cachedTex2D[index].m_timestamp = Time.time;
					m_cachedTex2D[index].m_url = url;
					Console.Log("*** REMOTE CONVERTED: " + url);
				}
				else
				{
					Console.Log("*** REMOTE ERROR: LoadImage failed.");

					// Prevent further attempts for a while...
					m_requestsError.Add(url);
					// Any failure restarts the single shared timer, which Update counts down.
					m_requestsErrorResetTimer = 60f;
				}
			}
			else
			{
				Console.LogError("*** REMOTE ERROR: " + imageRequest.error);
					
				// Prevent further attempts for a while...
				m_requestsError.Add(url);
				m_requestsErrorResetTimer = 60f;
			}
		}

		m_requestsRunning.Remove(url);
	}

	/// <summary>
	/// Turns slashes, query characters and spaces into underscores to make a flat file name, while
	/// dots and equals signs stay. For example, "a/b?c=1&amp;d" gives "IMG_a_b_c=1_d".
	/// </summary>
	private static String URLToLocalImageFilename(string url)
	{
		return "IMG_" + url.Replace("/", "_").Replace("\\", "_").Replace("+", "_").Replace("?", "_").Replace(":", "_").Replace("/", "_").Replace("&", "_").Replace(" ", "_");
	}


    /// <summary>
    /// Defaults that Start overwrites.
    /// </summary>
    public static int m_maxTextureCache = 12;
	public static int m_cachedTexWidth = 128;
	public static int m_cachedTexHeight = 128;
	private static CachedTex[] m_cachedTex2D = null;

	/// <summary>
	/// The queue waits for Update, the running list holds URLs with a live coroutine, and the error
	/// list holds URLs locked out until the timer clears it.
	/// </summary>
	private static List<string> m_requestsQueue = new List<string>();
	private static List<string> m_requestsRunning = new List<string>();
	private static List<string> m_requestsError = new List<string>();
	
	private static float m_requestsErrorResetTimer = 0f;

    /// <summary>
    /// Runs the load coroutines. It is null until Start, and while it is null the cache does
    /// nothing.
    /// </summary>
    public static MonoBehaviour m_monoBehaviour = null;
}

/// <summary>Facebook finished initialising.</summary>
public delegate void FacebookInitOk();
/// <summary>Facebook failed to initialise.</summary>
public delegate void FacebookInitError();
/// <summary>The game was hidden or shown by a Facebook dialog.</summary>
public delegate void FacebookOnAppFocusChange(bool isGameShown);
/// <summary>The logged-in player's id and name.</summary>
public delegate void FacebookOnPlayerInfo(ManagerFacebook.User player);
/// <summary>The player's friends who have the game installed.</summary>
public delegate void FacebookOnFriendsInfo(List<ManagerFacebook.User> friends);
/// <summary>The login and the friends request succeeded.</summary>
public delegate void FacebookLoginOk();
/// <summary>The login or one of its requests failed.</summary>
public delegate void FacebookLoginError();
/// <summary>A link was shared; the post id, or empty when Facebook gives none.</summary>
public delegate void FacebookShareLinkOk(string postId);
/// <summary>Sharing a link failed or the user cancelled it.</summary>
public delegate void FacebookShareLinkErrorOrCancel(bool cancelled);
/// <summary>An app invite was sent.</summary>
public delegate void FacebookAppInviteOk();
/// <summary>An app invite failed or the user cancelled it.</summary>
public delegate void FacebookAppInviteErrorOrCancel(bool cancelled);
