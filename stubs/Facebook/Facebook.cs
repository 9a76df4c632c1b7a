// Stand-in for the Facebook SDK: a plain local sign-in service. Login gives a local user; the Graph calls
// the game makes (the user's fields, scores, app requests, deletes) are answered from local state kept
// here, not from fixed replies. Nothing leaves the machine; each call is logged. As the SDK keeps its access
// token, the sign-in is kept across starts, in a file beside the PlayerPrefs file.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string RawResult { get; }
        string Error { get; }
    }
    public interface IGraphResult : IResult { }
    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IAppRequestResult : IResult { string RequestID { get; } }
    public interface IAccessTokenRefreshResult : IResult { AccessToken AccessToken { get; } }

    class Result : IGraphResult, ILoginResult, IAppRequestResult, IAccessTokenRefreshResult
    {
        public string RawResult { get; set; }
        public string Error { get; set; }
        public AccessToken AccessToken { get; set; }
        public string RequestID { get; set; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string UserId { get; internal set; }
        public IEnumerable<string> Permissions => m_Permissions;
        internal readonly List<string> m_Permissions = new List<string>();
        public DateTime ExpirationTime { get; internal set; }

        static string FilePath => PlayerPrefs.FilePath + ".fbtoken";

        /// <summary>The token kept by the last sign-in, if it has not expired.</summary>
        internal static AccessToken Load()
        {
            if (!System.IO.File.Exists(FilePath)) return null;
            var lines = System.IO.File.ReadAllLines(FilePath);
            var token = new AccessToken { UserId = lines[0], ExpirationTime = new DateTime(long.Parse(lines[1])) };
            token.m_Permissions.AddRange(lines.Skip(2));
            return token.ExpirationTime > DateTime.Now ? token : null;
        }

        internal void Save() =>
            System.IO.File.WriteAllLines(FilePath, new[] { UserId, ExpirationTime.Ticks.ToString() }.Concat(m_Permissions));
    }

    public static class AppEventName { public const string UnlockedAchievement = "fb_mobile_achievement_unlocked"; }
    public static class AppEventParameterName { public const string Description = "fb_description"; }

    /// <summary>The local state behind the stand-in: users, their scores and the requests sent to them.</summary>
    public static class LocalGraph
    {
        public class User { public string Id, Name, Gender; }
        public class Request { public string Id, From, To, Message, Data; }

        public static User Me;
        public static readonly List<User> Friends = new List<User>();
        public static readonly Dictionary<string, int> Scores = new Dictionary<string, int>();
        public static readonly List<Request> Requests = new List<Request>();
        static int s_NextRequest = 1;

        static LocalGraph() { Reset(); }

        /// <summary>
        /// A new local account: the player, two friends who play (with their scores), and one gift
        /// request that a friend sent the player.
        /// </summary>
        public static void Reset()
        {
            Me = new User { Id = "10000", Name = "Local Player", Gender = "male" };
            Friends.Clear(); Scores.Clear(); Requests.Clear();
            Friends.Add(new User { Id = "20001", Name = "Ann", Gender = "female" });
            Friends.Add(new User { Id = "20002", Name = "Bob", Gender = "male" });
            Scores["20001"] = 7;
            Scores["20002"] = 12;
            AddRequest("20001", Me.Id, "Here is a free gift!", "gift");
            FB.IsInitialized = false; FB.IsLoggedIn = false; AccessToken.CurrentAccessToken = null;
        }

        internal static string AddRequest(string from, string to, string message, string data)
        {
            var id = (s_NextRequest++).ToString();
            Requests.Add(new Request { Id = id + "_" + to, From = from, To = to, Message = message, Data = data });
            return id;
        }

        internal static User Find(string id) => id == Me.Id ? Me : Friends.FirstOrDefault(f => f.Id == id);
    }

    public static class FB
    {
        public static bool IsInitialized { get; internal set; }
        public static bool IsLoggedIn { get; internal set; }
        /// <summary>
        /// AppId is a fixed value in this stub, whereas the SDK gives the app id set in its
        /// Facebook settings.
        /// </summary>
        public static string AppId => "local-app";

        /// <summary>
        /// onHideUnity is never called in this stub, and onInitComplete runs before Init returns; a
        /// sign-in is restored only from the token file, and only while its expiry is still ahead.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            Debug.Log("FB.Init");
            IsInitialized = true;
            AccessToken.CurrentAccessToken = AccessToken.Load();
            IsLoggedIn = AccessToken.CurrentAccessToken != null;
            onInitComplete?.Invoke();
        }

        /// <summary>
        /// Only logs here; no activation event is sent, unlike the SDK.
        /// </summary>
        public static void ActivateApp() => Debug.Log("FB.ActivateApp");

        /// <summary>
        /// Read and publish logins act alike in this stub: with no dialog, every asked permission
        /// is granted and added to a token that lasts 60 days, or to the current token if there is
        /// one.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) => LogIn(permissions, callback);
        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) => LogIn(permissions, callback);

        static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            var token = AccessToken.CurrentAccessToken ?? new AccessToken { UserId = LocalGraph.Me.Id, ExpirationTime = DateTime.Now.AddDays(60) };
            foreach (var p in permissions ?? Enumerable.Empty<string>())
                if (!token.m_Permissions.Contains(p)) token.m_Permissions.Add(p);
            AccessToken.CurrentAccessToken = token;
            token.Save();
            IsLoggedIn = true;
            Debug.Log("FB login as " + token.UserId + " with " + string.Join(",", token.Permissions));
            callback?.Invoke(new Result { RawResult = Facebook.MiniJSON.Json.Serialize(new Dictionary<string, object> { { "user_id", token.UserId } }), AccessToken = token });
        }

        /// <summary>
        /// In this stub nothing is sent; the answer is built from LocalGraph, and a call made while
        /// signed out gets an error instead of data.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Debug.Log("FB.API " + method + " " + query + (formData == null ? "" : " " + string.Join(",", formData.Select(p => p.Key + "=" + p.Value))));
            var result = new Result();
            if (!IsLoggedIn) result.Error = "not logged in";
            else result.RawResult = Facebook.MiniJSON.Json.Serialize(Answer(query, method, formData));
            callback?.Invoke(result);
        }

        /// <summary>
        /// Only the paths me, app/scores, me/apprequests and a POST to me/scores give data here; a
        /// DELETE removes the request whose id matches the path, so "/2_20001?x" trims to
        /// "2_20001"; any other query gives an empty object.
        /// </summary>
        static object Answer(string query, HttpMethod method, IDictionary<string, string> formData)
        {
            var path = query.Split('?')[0].Trim('/');
            var me = LocalGraph.Me;
            if (method == HttpMethod.DELETE)
                return new Dictionary<string, object> { { "success", LocalGraph.Requests.RemoveAll(r => r.Id == path) > 0 } };
            if (path == "me/scores" && method == HttpMethod.POST)
            {
                LocalGraph.Scores[me.Id] = int.Parse(formData["score"]);
                return new Dictionary<string, object> { { "success", true } };
            }
            if (path == "app/scores")
                return new Dictionary<string, object> { { "data", LocalGraph.Scores.OrderByDescending(p => p.Value).Select(p => (object)new Dictionary<string, object> {
                    { "score", (long)p.Value },
                    { "user", new Dictionary<string, object> { { "id", p.Key }, { "name", LocalGraph.Find(p.Key)?.Name ?? "" } } } }).ToList() } };
            if (path == "me/apprequests")
                return new Dictionary<string, object> { { "data", LocalGraph.Requests.Where(r => r.To == me.Id).Select(r =>
                {
                    var request = new Dictionary<string, object> { { "id", r.Id }, { "message", r.Message },
                        { "from", new Dictionary<string, object> { { "id", r.From }, { "name", LocalGraph.Find(r.From)?.Name ?? "" } } } };
                    // A request sent without data, such as an invite, has no "data" field.
                    if (!string.IsNullOrEmpty(r.Data)) request["data"] = r.Data;
                    return (object)request;
                }).ToList() } };
            if (path == "me")
                return new Dictionary<string, object> { { "id", me.Id }, { "name", me.Name }, { "gender", me.Gender } };
            return new Dictionary<string, object>();
        }

        /// <summary>
        /// No dialog is shown in this stub, and filters, excludeIds, maxRecipients and title are
        /// ignored; with no to list, every local friend gets the request, and RequestID is the
        /// number of the last request made, so sending to both friends right after the first Reset
        /// makes 2 and 3 and reports 3.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
            int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            Debug.Log("FB.AppRequest " + message + (string.IsNullOrEmpty(data) ? "" : " data=" + data));
            var result = new Result();
            if (!IsLoggedIn) result.Error = "not logged in";
            else
            {
                var recipients = to?.ToList() ?? LocalGraph.Friends.Select(f => f.Id).ToList();
                string id = null;
                foreach (var r in recipients) id = LocalGraph.AddRequest(LocalGraph.Me.Id, r, message, data);
                result.RequestID = id;
                result.RawResult = Facebook.MiniJSON.Json.Serialize(new Dictionary<string, object> { { "request", id ?? "" }, { "to", string.Join(",", recipients) } });
            }
            callback?.Invoke(result);
        }

        /// <summary>
        /// Only logs in this stub; valueToSum is ignored and no event is sent.
        /// </summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) =>
            Debug.Log("FB.LogAppEvent " + logEvent + " " + string.Join(",", (parameters ?? new Dictionary<string, object>()).Select(p => p.Key + "=" + p.Value)));

        public static class Mobile
        {
            /// <summary>
            /// No server is asked in this stub: the expiry just moves 60 days ahead and is saved,
            /// and with no token the result is an error.
            /// </summary>
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
            {
                Debug.Log("FB.Mobile.RefreshCurrentAccessToken");
                var result = new Result();
                var token = AccessToken.CurrentAccessToken;
                if (token == null) result.Error = "no access token";
                else
                {
                    token.ExpirationTime = DateTime.Now.AddDays(60);
                    token.Save();
                    result.AccessToken = token;
                    result.RawResult = Facebook.MiniJSON.Json.Serialize(new Dictionary<string, object> { { "user_id", token.UserId }, { "expiration_timestamp", token.ExpirationTime.ToString("o") } });
                }
                callback?.Invoke(result);
            }
        }
    }
}

namespace Facebook.Unity.Example
{
    /// <summary>The SDK sample's base menu: a host click on a label presses that button.</summary>
    public abstract class MenuBase : MonoBehaviour
    {
        public class Log
        {
            public readonly List<string> Lines = new List<string>();
            public void AddLog(string line) { Lines.Add(line); Debug.Log("FB sample log: " + line); }
        }

        string m_Pressed;
        public string Status { get; set; } = "Ready";
        public string LastResponse { get; private set; } = "";
        protected Log LogView { get; } = new Log();

        protected abstract void GetGui();

        /// <summary>
        /// In this stub, Button is true only during a Press with that label, in place of a drawn
        /// GUI button.
        /// </summary>
        protected bool Button(string label) => label == m_Pressed;

        /// <summary>Draws the menu once with the labelled button pressed.</summary>
        public void Press(string label)
        {
            m_Pressed = label;
            try { GetGui(); }
            finally { m_Pressed = null; }
        }

        protected void HandleResult(IResult result)
        {
            if (result == null) { LastResponse = "Null Response"; return; }
            LastResponse = result.Error != null ? "Error Response:\n" + result.Error : "Success Response:\n" + result.RawResult;
            Status = result.Error != null ? "Error - Check log for details" : "Success - Check log for details";
            LogView.AddLog(LastResponse);
        }
    }
}

namespace Facebook.MiniJSON
{
    /// <summary>JSON as the SDK's MiniJSON gives it: Dictionary&lt;string, object&gt;, List&lt;object&gt;, long, double, string, bool.</summary>
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            using var doc = System.Text.Json.JsonDocument.Parse(json);
            return Convert(doc.RootElement);
        }

        static object Convert(System.Text.Json.JsonElement e)
        {
            switch (e.ValueKind)
            {
                case System.Text.Json.JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
                case System.Text.Json.JsonValueKind.Array: return e.EnumerateArray().Select(Convert).ToList();
                case System.Text.Json.JsonValueKind.String: return e.GetString();
                case System.Text.Json.JsonValueKind.Number: return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
                case System.Text.Json.JsonValueKind.True: return true;
                case System.Text.Json.JsonValueKind.False: return false;
                default: return null;
            }
        }

        public static string Serialize(object obj) => System.Text.Json.JsonSerializer.Serialize(obj);
    }
}
