// Stand-in for Unity's engine (UnityEngine.WWW): a real HTTP GET or POST on a background task.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine
{
    /// <summary>An HTTP request started at construction; a coroutine yielding it resumes when it is done.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        volatile bool m_done;
        byte[] m_bytes = new byte[0];
        string m_error;

        /// <summary>Starts a GET of the URL.</summary>
        public WWW(string url) : this(url, (byte[])null) { }
        /// <summary>Starts a POST of the form to the URL.</summary>
        public WWW(string url, WWWForm form) : this(url, form.data) { }
        /// <summary>Starts a POST of the data to the URL (a GET when null).</summary>
        public WWW(string url, byte[] postData)
        {
            Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage r;
                    if (postData == null) r = await s_client.GetAsync(url);
                    else
                    {
                        ByteArrayContent body = new ByteArrayContent(postData);
                        body.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                        r = await s_client.PostAsync(url, body);
                    }
                    m_bytes = await r.Content.ReadAsByteArrayAsync();
                    if (!r.IsSuccessStatusCode) m_error = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
                catch (Exception e) { m_error = e.InnerException?.Message ?? e.Message; }
                m_done = true;
            });
        }

        /// <summary>Has the request finished (answer or error)?</summary>
        public bool isDone { get { return m_done; } }
        /// <summary>The error, or null.</summary>
        public string error { get { return m_done ? m_error : null; } }
        /// <summary>The body (empty until done).</summary>
        public byte[] bytes { get { return m_done ? m_bytes : new byte[0]; } }
        /// <summary>The body as UTF-8 text.</summary>
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        /// <summary>Waits while the request runs.</summary>
        public override bool keepWaiting { get { return !m_done; } }
        /// <summary>Forgets the request.</summary>
        public void Dispose() { }

        /// <summary>Escapes a string for a URL (UTF-8, space as '+').</summary>
        public static string EscapeURL(string s) { return HttpUtility.UrlEncode(s); }
        /// <summary>Undoes EscapeURL.</summary>
        public static string UnEscapeURL(string s) { return HttpUtility.UrlDecode(s); }
    }
}
