// Stand-in for the maker's backend library (Seltalio, Seltalio.Common, .HTTP, .Backend): web client and its cache, client info,
// online settings, geodata, the event logger, the device id and the purchase validation.
// The settings server is a folder of this machine: JELLY_SETTINGS_DIR names it; without it (or offline) a download fails like a network failure.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;

namespace Seltalio.Common.HTTP
{
    public static class WebClient
    {
        [Flags]
        public enum ClearCacheFlags
        {
            Expired = 1,
            Old = 2
        }

        // Seconds a request may take.
        public static float timeout = 30f;

        internal static string CacheFolder
        {
            get { return Path.Combine(Application.temporaryCachePath, "WebCache"); }
        }

        // The cached responses carry no expiry of their own, so expired and old both mean not written for maxAgeSeconds.
        public static void ClearCache(ClearCacheFlags flags, float maxAgeSeconds)
        {
            if (!Directory.Exists(CacheFolder))
            {
                return;
            }
            DateTime limit = DateTime.UtcNow.AddSeconds(-maxAgeSeconds);
            foreach (string file in Directory.GetFiles(CacheFolder))
            {
                if (File.GetLastWriteTimeUtc(file) < limit)
                {
                    File.Delete(file);
                }
            }
        }
    }
}

namespace Seltalio.Common.Backend
{
    using Seltalio.Common.HTTP;

    public static class SeltalioWebClient
    {
        internal static Dictionary<string, object> ClientInfo { get; private set; } = new Dictionary<string, object>();

        public static void InitWithClientInfo(string appId, string appVersion, string platformId, string device, string osName, string osVersion, string locale, string country, float timeZone)
        {
            ClientInfo = new Dictionary<string, object>
            {
                { "appId", appId }, { "appVersion", appVersion }, { "platform", platformId }, { "device", device },
                { "osName", osName }, { "osVersion", osVersion }, { "locale", locale }, { "country", country }, { "timeZone", timeZone }
            };
        }
    }

    // Settings of type T served as {base}/{name}.json; the last downloaded copy is kept in the web cache.
    public class OnlineSettings<T> where T : class, new()
    {
        private const string SETTINGS_DIR_VARIABLE = "JELLY_SETTINGS_DIR";

        private readonly string url;
        private readonly string fileName;
        private string cachedJson;

        public T data { get; private set; }

        // true when the downloaded settings differ from the ones held before.
        public event Action<bool> downloaded;

        public OnlineSettings(Uri baseUrl, string name)
        {
            fileName = name + ".json";
            url = baseUrl.ToString().TrimEnd('/') + "/" + fileName;

            string cachePath = Path.Combine(WebClient.CacheFolder, fileName);
            if (File.Exists(cachePath))
            {
                cachedJson = File.ReadAllText(cachePath);
                data = JsonConvert.DeserializeObject<T>(cachedJson);
            }
            if (data == null)
            {
                data = new T();
            }
        }

        // The folder server sends no expiry, so a cached copy always counts as expired and is fetched again.
        public void DownloadIfExpired()
        {
            string json = Fetch();
            if (json == null)
            {
                return;
            }

            T fresh;
            try
            {
                fresh = JsonConvert.DeserializeObject<T>(json);
            }
            catch (JsonException e)
            {
                Console.WriteLine("[settings] " + url + ": unreadable (" + e.Message + ")");
                return;
            }
            if (fresh == null)
            {
                Console.WriteLine("[settings] " + url + ": empty");
                return;
            }

            bool isNewData = json != cachedJson;
            cachedJson = json;
            Directory.CreateDirectory(WebClient.CacheFolder);
            File.WriteAllText(Path.Combine(WebClient.CacheFolder, fileName), json);
            data = fresh;
            downloaded?.Invoke(isNewData);
        }

        private string Fetch()
        {
            string folder = Environment.GetEnvironmentVariable(SETTINGS_DIR_VARIABLE);
            string path = string.IsNullOrEmpty(folder) ? null : Path.Combine(folder, fileName);
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Console.WriteLine("[settings] " + url + ": no network");
                return null;
            }
            if (path == null || !File.Exists(path))
            {
                Console.WriteLine("[settings] " + url + ": server unreachable");
                return null;
            }
            Console.WriteLine("[settings] " + url + " <- " + path);
            return File.ReadAllText(path);
        }
    }

    // Where the device is: answered from the machine's region once the frame ends; null when offline, like a failed query.
    public class Geodata
    {
        public class DataModel
        {
            public string country_code;
        }

        public void GetData(Action<DataModel> callback)
        {
            NextFrame.Run(() =>
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    callback(null);
                    return;
                }
                callback(new DataModel { country_code = RegionInfo.CurrentRegion.TwoLetterISORegionName });
            });
        }
    }

    public static class DeviceInfo
    {
        public static string UUID
        {
            get { return SystemInfo.deviceUniqueIdentifier; }
        }
    }

    // Events grouped in sessions; a session resumes when it was active less than sessionTimeout seconds ago.
    public class EventLogger
    {
        public static readonly EventLogger instance = new EventLogger();

        private string userId;
        private int sessionTimeout;
        private bool initialized;
        private string sessionId;
        private DateTime lastActivity;

        public void Init(Uri baseUrl, string cachePath, string userId, int sessionTimeout, int maxEventAge)
        {
            this.userId = userId;
            this.sessionTimeout = sessionTimeout;
            initialized = true;
        }

        public void StartOrResumeSession()
        {
            CheckInitialized();
            bool resume = sessionId != null && (DateTime.UtcNow - lastActivity).TotalSeconds < sessionTimeout;
            if (!resume)
            {
                sessionId = Guid.NewGuid().ToString("N");
            }
            Log(resume ? "session_resume" : "session_start", new Dictionary<string, string>());
        }

        public void LogEvent(string eventName, Dictionary<string, string> parameters, bool sendImmediately)
        {
            CheckInitialized();
            Log(eventName, parameters);
        }

        private void Log(string eventName, Dictionary<string, string> parameters)
        {
            lastActivity = DateTime.UtcNow;
            Dictionary<string, object> data = new Dictionary<string, object>(SeltalioWebClient.ClientInfo);
            foreach (KeyValuePair<string, string> pair in parameters)
            {
                data[pair.Key] = pair.Value;
            }
            data["user"] = userId;
            data["session"] = sessionId;
            AnalyticsLog.Append("seltalio", eventName, data);
        }

        private void CheckInitialized()
        {
            if (!initialized)
            {
                throw new InvalidOperationException("EventLogger.Init must be called first");
            }
        }
    }
}

// The maker's receipt check: a purchase is valid when the store issued it (its receipt carries the transaction being validated).
public class SeltalioValidation
{
    private readonly Action<Product, bool, int> callback;

    public SeltalioValidation(Action<Product, bool, int> callback)
    {
        this.callback = callback;
    }

    public void ValidatePurchaseWithSeltalio(Product product, string transactionId)
    {
        bool valid = product != null && product.receipt != null && transactionId == product.transactionID;
        Console.WriteLine("[billing] validation " + (product != null ? product.definition.id : "?") + ": " + (valid ? "valid" : "invalid"));
        callback(product, valid, valid ? 0 : 1);
    }
}
