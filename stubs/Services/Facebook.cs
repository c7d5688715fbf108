// Stand-in for the Facebook SDK for Unity (Facebook.Unity).
// Nobody is signed in on this device: log-ins answer cancelled, Graph API calls answer an error; app events go to the analytics log and print "[fb] …".
using System;
using System.Collections.Generic;
using UnityEngine.Analytics;

namespace Facebook.Unity
{
    public enum HttpMethod { GET, POST }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    internal class Result : IResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; } = new Dictionary<string, object>();
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        // Only a completed log-in would set it; on this machine every log-in is cancelled.
        public static bool IsLoggedIn { get; }

        // Read from the Facebook settings asset, which does not ship with the game.
        public static string AppId { get; } = string.Empty;

        public static void Init(Action onInitComplete, Action<bool> onHideUnity = null)
        {
            NextFrame.Run(() =>
            {
                IsInitialized = true;
                onInitComplete?.Invoke();
            });
        }

        public static void ActivateApp()
        {
            LogAppEvent("fb_mobile_activate_app");
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Dictionary<string, object> data = parameters != null ? new Dictionary<string, object>(parameters) : new Dictionary<string, object>();
            if (valueToSum.HasValue)
            {
                data["_valueToSum"] = valueToSum.Value;
            }
            AnalyticsLog.Append("fb", logEvent, data, "[fb] ");
        }

        public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters)
        {
            Dictionary<string, object> data = parameters != null ? new Dictionary<string, object>(parameters) : new Dictionary<string, object>();
            data["fb_currency"] = currency;
            LogAppEvent("fb_mobile_purchase", logPurchase, data);
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<IResult> callback = null)
        {
            LogIn("read", permissions, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, Action<IResult> callback = null)
        {
            LogIn("publish", permissions, callback);
        }

        public static void API(string query, HttpMethod method, Action<IResult> callback = null)
        {
            Console.WriteLine("[fb] " + method + " " + query + ": no access token");
            callback?.Invoke(new Result { Error = "An active access token must be used to query information about the current user." });
        }

        private static void LogIn(string kind, IEnumerable<string> permissions, Action<IResult> callback)
        {
            Console.WriteLine("[fb] log-in (" + kind + ": " + string.Join(", ", permissions) + "): cancelled, no Facebook account on this device");
            callback?.Invoke(new Result());
        }
    }
}
