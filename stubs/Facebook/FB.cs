// Stand-in for the Facebook SDK for Unity (Facebook.Unity): login succeeds for the local user (LocalAccount)
// and is kept, as the SDK keeps its token on the phone, in PlayerPrefs until LogOut; the Graph API answers
// "me" with the fields asked for (id, name, first_name, last_name). Callbacks come at once.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace PriveLio.Facebook
{
}

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result);

    public enum HttpMethod
    {
        GET,
    }

    public interface ILoginResult
    {
    }

    public interface IGraphResult
    {
        string Error { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public class AccessToken
    {
        internal AccessToken(string userId)
        {
            UserId = userId;
            TokenString = "local-token-" + userId;
        }

        public static AccessToken CurrentAccessToken
        {
            get
            {
                string userId = PlayerPrefs.GetString(FB.SavedUserKey, null);
                return userId == null ? null : new AccessToken(userId);
            }
        }

        public string UserId { get; }
        public string TokenString { get; }
    }

    public static class FB
    {
        internal const string SavedUserKey = "Facebook.UserId";

        class Result : ILoginResult, IGraphResult
        {
            public string Error { get; set; }
            public string RawResult { get; set; }
            public IDictionary<string, object> ResultDictionary { get; set; }
        }

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void ActivateApp()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            PlayerPrefs.SetString(SavedUserKey, LocalAccount.Id);
            if (callback != null)
            {
                callback(new Result());
            }
        }

        public static void LogOut()
        {
            PlayerPrefs.DeleteKey(SavedUserKey);
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            var result = new Result();
            string[] parts = query.Split('?');
            if (!IsLoggedIn || parts[0] != "me")
            {
                result.Error = IsLoggedIn ? "Unsupported request: " + parts[0] : "Not logged in";
            }
            else
            {
                string name = LocalAccount.Name;
                int space = name.IndexOf(' ');
                var known = new Dictionary<string, object>
                {
                    { "id", AccessToken.CurrentAccessToken.UserId },
                    { "name", name },
                    { "first_name", space < 0 ? name : name.Substring(0, space) },
                    { "last_name", space < 0 ? string.Empty : name.Substring(space + 1) },
                };
                string fields = parts.Length > 1 ? parts[1].Split('&').FirstOrDefault(p => p.StartsWith("fields=")) : null;
                IEnumerable<string> asked = fields != null ? fields.Substring(7).Split(',') : new[] { "id", "name" };
                result.ResultDictionary = asked.Where(known.ContainsKey).ToDictionary(f => f, f => known[f]);
                result.RawResult = JsonConvert.SerializeObject(result.ResultDictionary);
            }
            if (callback != null)
            {
                callback(result);
            }
        }
    }
}
