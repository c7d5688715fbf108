// Stand-in for the analytics SDKs: Unity Analytics (UnityEngine.Analytics) and Flurry (FlurryAnalitycs).
// Each event is appended as one line to analytics.log under Application.temporaryCachePath and printed as "[analytics] name".
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName)
        {
            CustomEvent(customEventName, null);
        }

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            AnalyticsLog.Append("unity", customEventName, eventData);
        }
    }

    // The log file the analytics stand-ins (and the Facebook app events) write to.
    internal static class AnalyticsLog
    {
        public const string FILE_NAME = "analytics.log";

        public static void Append(string source, string eventName, object parameters, string printPrefix = "[analytics] ")
        {
            string line = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ") + " " + source + " " + eventName;
            if (parameters != null && !(parameters is ICollection collection && collection.Count == 0))
            {
                line += " " + JsonConvert.SerializeObject(parameters);
            }
            Directory.CreateDirectory(Application.temporaryCachePath);
            File.AppendAllText(Path.Combine(Application.temporaryCachePath, FILE_NAME), line + "\n");
            Console.WriteLine(printPrefix + eventName);
        }
    }
}

namespace FlurryAnalitycs
{
    public enum LogLevel { All, Warn }

    // Flurry's plug-in hands out one instance of its classes.
    public class MonoSingleton<T> where T : MonoSingleton<T>, new()
    {
        private static T instance;

        public static T Instance
        {
            get { return instance ?? (instance = new T()); }
        }
    }

    public class Flurry : MonoSingleton<Flurry>
    {
        private LogLevel logLevel = LogLevel.Warn;
        private string apiKey;

        public void SetLogLevel(LogLevel level)
        {
            logLevel = level;
        }

        public void StartSession(string iosApiKey, string androidApiKey)
        {
            apiKey = UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer ? iosApiKey : androidApiKey;
            UnityEngine.Analytics.AnalyticsLog.Append("flurry", "session_start", new Dictionary<string, object> { { "apiKey", apiKey }, { "logLevel", logLevel.ToString() } });
        }

        public void LogEvent(string eventName, Dictionary<string, string> parameters)
        {
            UnityEngine.Analytics.AnalyticsLog.Append("flurry", eventName, parameters);
        }
    }
}
