// Stand-in for the Facebook SDK for Unity (Facebook.Unity): a sign-in stand-in with no network.
// FB.Init succeeds at once. The logged-in user is read from the JSON file at FB.UserFile (the start's
// --facebook option); with no file, login answers Cancelled, and an unreadable file answers Error.
// User file format:
//   {"id":"1001", "name":"Ann", "picture":"file:///tmp/ann.png",
//    "friends":[{"id":"1002", "name":"Bob", "picture":"file:///tmp/bob.png"}, ...]}
// "picture" is optional (missing: an empty URL with is_silhouette true). FB.API answers "/me" and
// "/me/friends" (?fields=id,name,picture) from that file in the Graph API's JSON shapes; app
// requests, feed shares and app events are printed and answer success. Callbacks run at once.
using System;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    /// <summary>
    /// Only GET here; the SDK's HttpMethod also has POST and DELETE.
    /// </summary>
    public enum HttpMethod { GET }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }
    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { }
    public interface IAppRequestResult : IResult { }
    public interface IShareResult : IResult { }
    public interface IAppLinkResult : IResult { string Url { get; } }

    internal class Result : ILoginResult, IGraphResult, IAppRequestResult, IShareResult, IAppLinkResult
    {
        public string Error { get; private set; }
        public bool Cancelled { get; private set; }
        public string RawResult { get; private set; }
        public string Url { get; set; }

        public static Result Ok(JSONNode raw) { return new Result { RawResult = raw.ToString() }; }
        public static Result Cancel() { return new Result { Cancelled = true, RawResult = "{\"cancelled\":true}" }; }
        public static Result Fail(string error)
        {
            var e = new JSONObject();
            e.Add("message", error);
            var raw = new JSONObject();
            raw.Add("error", e);
            return new Result { Error = error, RawResult = raw.ToString() };
        }

        public override string ToString()
        {
            return Error != null ? "Error: " + Error : (Cancelled ? "Cancelled" : RawResult);
        }
    }

    public static class FB
    {
        /// <summary>Path of the signed-in user's JSON file (format at the top of this file), or null.</summary>
        public static string UserFile;

        public static string AppId = "100000000000001";
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }

        private static JSONNode user;
        private static readonly List<string> granted = new List<string>();
        private static int sent;

        /// <summary>
        /// The onHideUnity callback and authResponse are ignored here, while the SDK calls
        /// onHideUnity when its UI hides or shows the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            Debug.Log("FB: initialized, app id " + AppId);
            if (onInitComplete != null) onInitComplete();
        }

        /// <summary>
        /// Only logs, while the SDK reports the activation to Facebook.
        /// </summary>
        public static void ActivateApp()
        {
            Debug.Log("FB: app activated");
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            string s = "FB: app event " + logEvent + (valueToSum.HasValue ? " value " + valueToSum.Value : "");
            if (parameters != null)
                foreach (var p in parameters) s += " " + p.Key + "=" + p.Value;
            Debug.Log(s);
        }

        /// <summary>The link the app was opened with: here its own URL scheme, fb{AppId}://.</summary>
        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            callback(AppLink("fb" + AppId + "://"));
        }

        private static Result AppLink(string url)
        {
            var raw = new JSONObject();
            raw.Add("url", url);
            raw.Add("ref", "");
            raw.Add("extras", new JSONObject());
            Result r = Result.Ok(raw);
            r.Url = url;
            return r;
        }

        public static class Mobile
        {
            /// <summary>The link that led to the install: none, the app was not installed from a link.</summary>
            public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback = null)
            {
                if (callback != null) callback(AppLink(""));
            }
        }

        /// <summary>
        /// Every requested permission is recorded as granted, while the SDK's login dialog lets the
        /// user decline some.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Result r;
            if (string.IsNullOrEmpty(UserFile))
            {
                r = Result.Cancel();
            }
            else
            {
                try
                {
                    JSONNode u = JSON.Parse(File.ReadAllText(UserFile));
                    if (string.IsNullOrEmpty(u["id"])) throw new FormatException("no \"id\" in " + UserFile);
                    user = u;
                    granted.Clear();
                    if (permissions != null) granted.AddRange(permissions);
                    IsLoggedIn = true;
                    var raw = new JSONObject();
                    raw.Add("user_id", user["id"].Value);
                    // A random token that nothing checks, unlike the SDK's, which comes from
                    // Facebook.
                    raw.Add("access_token", Guid.NewGuid().ToString("N"));
                    var perms = new JSONArray();
                    foreach (string p in granted) perms.Add(p);
                    raw.Add("granted_permissions", perms);
                    r = Result.Ok(raw);
                }
                catch (Exception e)
                {
                    r = Result.Fail("cannot read the user file: " + e.Message);
                }
            }
            Debug.Log("FB: login " + (r.Error ?? (r.Cancelled ? "cancelled (no user file)" : "as " + user["name"].Value + " (" + user["id"].Value + ")")));
            if (callback != null) callback(r);
        }

        /// <summary>Answers GET "/me" and "/me/friends" (also with the user's id for "me"); "fields" picks the fields.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            Result r = Graph(query, method);
            Debug.Log("FB: graph " + method + " " + query + " -> " + r);
            if (callback != null) callback(r);
        }

        private static Result Graph(string query, HttpMethod method)
        {
            if (!IsLoggedIn) return Result.Fail("An active access token must be used to query the Graph API.");
            string[] parts = query.Split(new[] { '?' }, 2);
            string[] path = parts[0].Trim('/').Split('/');
            string[] fields = null;
            if (parts.Length > 1)
                foreach (string kv in parts[1].Split('&'))
                    if (kv.StartsWith("fields="))
                        fields = Uri.UnescapeDataString(kv.Substring(7)).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (fields == null) fields = new[] { "id", "name" };

            if (path[0] != "me" && path[0] != user["id"].Value)
                return Result.Fail("Unsupported get request: object '" + path[0] + "' is not available.");
            if (path.Length == 1) return Result.Ok(Person(user, fields));
            if (path.Length == 2 && path[1] == "friends")
            {
                if (!granted.Contains("user_friends"))
                    return Result.Fail("(#200) The user_friends permission was not granted.");
                var data = new JSONArray();
                foreach (JSONNode f in user["friends"].AsArray.Children)
                    if (!string.IsNullOrEmpty(f["id"])) data.Add(Person(f, fields));
                var summary = new JSONObject();
                summary.Add("total_count", new JSONNumber(data.Count));
                var raw = new JSONObject();
                raw.Add("data", data);
                raw.Add("summary", summary);
                return Result.Ok(raw);
            }
            return Result.Fail("Unsupported get request: edge '" + parts[0] + "'.");
        }

        private static JSONObject Person(JSONNode p, string[] fields)
        {
            var o = new JSONObject();
            foreach (string f in fields)
            {
                if (f == "picture")
                {
                    string url = p["picture"].Value;
                    var data = new JSONObject();
                    data.Add("url", url);
                    data.Add("is_silhouette", new JSONBool(url.Length == 0));
                    var pic = new JSONObject();
                    pic.Add("data", data);
                    o.Add("picture", pic);
                }
                else if (p[f] != null && !(p[f] is JSONArray) && !(p[f] is JSONObject))
                {
                    o.Add(f, p[f].Value);
                }
            }
            if (o["id"] == null) o.Add("id", p["id"].Value);
            return o;
        }

        /// <summary>Sends the request to 'to', or, as if the user picked them all, to every friend.</summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
            IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null)
        {
            Result r;
            if (!IsLoggedIn)
            {
                r = Result.Fail("No user is logged in.");
            }
            else
            {
                // filters, excludeIds, maxRecipients and data are never read, and no request
                // dialog opens as it does in the SDK.
                var ids = new JSONArray();
                if (to != null) foreach (string id in to) ids.Add(id);
                else foreach (JSONNode f in user["friends"].AsArray.Children) ids.Add(f["id"].Value);
                var raw = new JSONObject();
                raw.Add("request", (++sent).ToString());
                raw.Add("to", ids);
                r = Result.Ok(raw);
            }
            Debug.Log("FB: app request \"" + title + "\": \"" + message + "\" -> " + r);
            if (callback != null) callback(r);
        }

        /// <summary>
        /// toId, picture and mediaSource are ignored, and no dialog opens, while the SDK shows a
        /// share dialog the user can cancel.
        /// </summary>
        public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "",
            string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
        {
            Result r;
            if (!IsLoggedIn)
            {
                r = Result.Fail("No user is logged in.");
            }
            else
            {
                var raw = new JSONObject();
                raw.Add("id", user["id"].Value + "_" + (++sent));
                r = Result.Ok(raw);
            }
            Debug.Log("FB: feed share \"" + linkName + "\" | \"" + linkCaption + "\" | \"" + linkDescription + "\" | " + (link == null ? "" : link.OriginalString) + " -> " + r);
            if (callback != null) callback(r);
        }
    }
}
