// Stand-in for the Facebook SDK's FB: sign-in that succeeds with a local stand-in account; sharing and invites answer cancelled.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Facebook.Unity
{
    public enum HttpMethod { GET }

    public static class FB
    {
        /// <summary>The stand-in account, then its friends who play the game.</summary>
        private static readonly Dictionary<string, object>[] m_users =
        {
            User("100000000000001", "Sam Archer", "Sam"),
            User("100000000000002", "Robin Fletcher", "Robin"),
            User("100000000000003", "Ada Bowman", "Ada"),
        };

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }

        /// <summary>Initializes the SDK and calls back in the next frame.</summary>
        public static void Init(Action onInitComplete, Action<bool> onHideUnity)
        {
            StandInCallbacks.Later(() => { IsInitialized = true; if (onInitComplete != null) { onInitComplete(); } });
        }

        /// <summary>Records an app activation in the log.</summary>
        public static void ActivateApp() { UnityEngine.Debug.Log("Facebook: app activated."); }

        /// <summary>Writes the app event and its parameters to the log.</summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            UnityEngine.Debug.Log("Facebook event: " + logEvent + " " + JsonSerializer.Serialize(parameters ?? new Dictionary<string, object>()));
        }

        /// <summary>Signs the stand-in account in and answers in the next frame.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
        {
            string granted = string.Join(",", permissions ?? Enumerable.Empty<string>());
            StandInCallbacks.Later(() =>
            {
                IsLoggedIn = true;
                callback?.Invoke(new StandInResult(Json(new Dictionary<string, object> { { "user_id", m_users[0]["id"] }, { "granted_permissions", granted }, { "access_token", Guid.NewGuid().ToString("N") } })));
            });
        }

        /// <summary>Ends the session.</summary>
        public static void LogOut() { IsLoggedIn = false; }

        /// <summary>Answers "/me" and "/me/friends" from the stand-in account with the fields asked for (id and name by default).</summary>
        public static void API(string query, HttpMethod method, Action<IResult> callback)
        {
            StandInCallbacks.Later(() =>
            {
                string[] parts = query.Split('?');
                string path = parts[0].TrimEnd('/');
                string fieldsParam = parts.Length > 1 ? parts[1].Split('&').Where(p => p.StartsWith("fields=")).Select(p => p.Substring(7)).FirstOrDefault() : null;
                string[] fields = (fieldsParam ?? "id,name").Split(',');
                string error = !IsLoggedIn ? "An active access token must be used to query information about the current user."
                    : path != "/me" && path != "/me/friends" ? "Unsupported request: " + method + " " + path : null;
                if (error != null) { callback?.Invoke(new StandInResult(Json(new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "message", error } } } }), error)); }
                else if (path == "/me") { callback?.Invoke(new StandInResult(Json(Select(m_users[0], fields)))); }
                else
                {
                    List<object> friends = m_users.Skip(1).Select(u => (object)Select(u, fields)).ToList();
                    callback?.Invoke(new StandInResult(Json(new Dictionary<string, object> { { "data", friends }, { "summary", new Dictionary<string, object> { { "total_count", friends.Count } } } })));
                }
            });
        }

        /// <summary>Opens the share dialog, which the stand-in user cancels (in the next frame).</summary>
        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, Action<IShareResult> callback = null)
        {
            StandInCallbacks.Later(() => callback?.Invoke(new StandInResult(Json(new Dictionary<string, object> { { "cancelled", true } }), null, true)));
        }

        public static class Mobile
        {
            /// <summary>Opens the invite dialog, which the stand-in user cancels (in the next frame).</summary>
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, Action<IAppInviteResult> callback = null)
            {
                StandInCallbacks.Later(() => callback?.Invoke(new StandInResult(Json(new Dictionary<string, object> { { "cancelled", true } }), null, true)));
            }
        }

        /// <summary>A stand-in user with its picture served from this machine.</summary>
        private static Dictionary<string, object> User(string id, string name, string firstName)
        {
            return new Dictionary<string, object>
            {
                { "id", id }, { "name", name }, { "first_name", firstName }, { "installed", true },
                { "picture", new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", "http://127.0.0.1/facebook/" + id + "/picture.png" } } } } },
            };
        }

        /// <summary>The user's fields asked for, those it has.</summary>
        private static Dictionary<string, object> Select(Dictionary<string, object> user, string[] fields)
        {
            return fields.Where(user.ContainsKey).Distinct().ToDictionary(f => f, f => user[f]);
        }

        private static string Json(object value) { return JsonSerializer.Serialize(value); }
    }
}
