// Stand-in for the Facebook SDK's result interfaces (IResult, ILoginResult, IShareResult, IAppInviteResult).
using System.Collections.Generic;

namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult { }

    public interface IShareResult : IResult
    {
        string PostId { get; }
    }

    public interface IAppInviteResult : IResult { }

    /// <summary>One answer of the stand-in service: its JSON text, the parsed dictionary, an error or a cancel.</summary>
    internal class StandInResult : ILoginResult, IShareResult, IAppInviteResult
    {
        public string Error { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public string RawResult { get; private set; }
        public bool Cancelled { get; private set; }
        public string PostId { get; private set; }

        internal StandInResult(string rawResult, string error = null, bool cancelled = false)
        {
            RawResult = rawResult;
            ResultDictionary = MiniJSON.Json.Deserialize(rawResult) as IDictionary<string, object>;
            Error = error;
            Cancelled = cancelled;
            PostId = ResultDictionary != null && ResultDictionary.ContainsKey("postId") ? (string)ResultDictionary["postId"] : null;
        }
    }
}
