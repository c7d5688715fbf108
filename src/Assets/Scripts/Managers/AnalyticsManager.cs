/*
 * Collects gameplay and session statistics and forwards them to an event logger, Flurry and the
 * Facebook SDK. Until geodata arrives, the guarded Log methods queue themselves as closures.
 * OnGeodataReady then sets up the web client and event logger, fills the shared commonData
 * dictionary, sets isReady and replays the queue in order. Pause and resume callbacks send session
 * end and start events, and resuming also activates the Facebook app. LogEndOfRunEvent and
 * LogSessionEndedEvent skip the ready check and send straight to Facebook.
 */
using System.Collections.Generic;
using UnityEngine;
using Seltalio.Common.Backend;
using Seltalio.Common.HTTP;
using System.Linq;
using FlurryAnalitycs;

public class AnalyticsManager : SingletonMonoBehaviour<AnalyticsManager> 
{
    /// <summary>
    /// Stored as the ENV entry in commonData, so every LogEvent call that runs after start-up
    /// carries it.
    /// </summary>
    const string ENVIRONMENT = "Development";

    public const string EVENT_FLIGHT = "FlightEvent";
    public const string EVENT_ROULETTE = "RouletteEvent";
    public const string EVENT_IAP = "IAPEvent";
    
    public const string EVENT_SESSION_START = "SessionEventStart";
    public const string EVENT_SESSION_END = "SessionEventEnd";
    
    public const string EVENT_FLOW_FRONT_UI = "UI_Screen_FrontUI";
    public const string EVENT_FLOW_CHANGE_CHARACTER = "UI_Screen_ChangeCharacterUI";
    public const string EVENT_FLOW_SCORE_MULTIPLAYER = "Ad_ScoreMultiplier";
    public const string EVENT_FLOW_GAME_OVER = "UI_Screen_GameoverUI";
    public const string EVENT_FLOW_RATE = "UI_Screen_Rate";
    public const string EVENT_FLOW_TRY_CHARACTER = "UI_Screen_TryCharacter";
    public const string EVENT_FLOW_SHOP = "UI_Screen_Shop";
    public const string EVENT_FLOW_COMPLETE_MISSION = "UI_ScreenCompleteMission";
    public const string EVENT_FLOW_SPIN_ROULETTE = "UI_Screen_SpinRoulette";
    public const string EVENT_FLOW_AD_TO_COINS = "UI_Screen_AdToCoins";
    public const string EVENT_FLOW_FREE_GIFT = "UI_Screen_Free_Gift";

    const string FLURRY_ANDROID_KEY = "YOUR_FLURRY_ANDROID_KEY";
    const string FLURRY_IOS_KEY = "YOUR_FLURRY_IOS_KEY";

    const string KILO_ONLINESETTINGS_BASEURL = "https://onlinesettings.copter.example";
    const string KILO_LOG_BASEURL = "http://logger.copter.example";
    const string KILO_APPID = "YOUR_APP_ID";

    /// <summary>
    /// Filled from the geodata country code when geodata arrives; left unset when geodata is null.
    /// </summary>
    public string userCountry;

    /// <summary>
    /// Key/value pairs merged into every LogEvent call. They are filled in OnGeodataReady and
    /// refreshed by OnlineSettingsDownloaded. GetFacebookParameters reads the test keys from here,
    /// so it needs this filled first.
    /// </summary>
    private Dictionary<string, object> commonData = new Dictionary<string, object>();

    /// <summary>
    /// Set only after the web client and event logger are set up; every guarded Log method checks
    /// it.
    /// </summary>
    private bool isReady;

    /// <summary>
    /// Deferred Log calls, replayed first-in first-out once geodata is ready.
    /// </summary>
    private Queue<System.Action> stackedLogs = new Queue<System.Action>();
    
    protected override void Awake()
    {
        base.Awake();
        
		MonoSingleton<Flurry>.Instance.SetLogLevel(LogLevel.All);
		MonoSingleton<Flurry>.Instance.StartSession(FLURRY_IOS_KEY, FLURRY_ANDROID_KEY);
        
        // do geodata query
        Geodata geodata = new Geodata();
        // call this method when geodata is ready
        geodata.GetData(OnGeodataReady);
    }

    /// <summary>
    /// Merges stats with commonData as a Union of key/value pairs and turns each value into a
    /// string. The result goes to the event logger, and only the IAP event also goes to Flurry.
    /// When not ready, the call is queued with the same arguments and repeated later.
    /// </summary>
    public void LogEvent(string eventName, Dictionary<string, object> stats)
    {
        if (isReady)
        {
            Dictionary<string, string> parameters = stats.Union(commonData).ToDictionary(k => k.Key, v => v.Value.ToString());

            // Replaces the login flag captured in commonData at start-up with the current login
            // state.
            parameters["FacebookConnected"] = Facebook.Unity.FB.IsLoggedIn.ToString();
            EventLogger.instance.LogEvent(eventName, parameters, true);

            if (eventName == EVENT_IAP)
            {
                MonoSingleton<Flurry>.Instance.LogEvent(eventName, parameters);
            }
        }
        else
        {
            // The closure calls LogEvent again, which takes the ready branch once isReady is set.
            stackedLogs.Enqueue(() => { LogEvent(eventName, stats); });
        }
    }

    /// <summary>
    /// Sends to Flurry only, without commonData. A null stats becomes an empty dictionary, so only
    /// FacebookConnected is sent.
    /// </summary>
    public void LogFlowEvent(string eventName, Dictionary<string, object> stats = null)
    {
        if (isReady)
        {
			if(stats == null)
			{
				stats = new Dictionary<string, object>();
			}

			Dictionary<string, string> parameters = stats.ToDictionary(k => k.Key, v => v.Value.ToString());
            parameters["FacebookConnected"] = Facebook.Unity.FB.IsLoggedIn.ToString();

			MonoSingleton<Flurry>.Instance.LogEvent(eventName, parameters);
        }
        else
        {
            stackedLogs.Enqueue(() => { LogFlowEvent(eventName, stats); });
        }
    }

    /// <summary>
    /// Sends a Facebook app event with value 1. It carries the install, test and progress figures
    /// from GetFacebookParameters plus the product name.
    /// </summary>
    public void LogFBEvent(string eventName, string product)
    {
        if (isReady)
        {
            Dictionary<string, object> parameters = GetFacebookParameters();
            parameters.Add("Product", product);

            Facebook.Unity.FB.LogAppEvent(eventName, 1, parameters);
        }
        else
        {
            stackedLogs.Enqueue(() => { LogFBEvent(eventName, product); });
        }
    }

    /// <summary>
    /// Not queued: sent to Facebook at once with value 0, whatever isReady is. A null mission is
    /// sent as an empty string.
    /// </summary>
    public void LogEndOfRunEvent(int score, string mission, string character)
    {
        
        if (mission == null)
        {
            mission = string.Empty;
        }
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters["Score"] = score;
        parameters["Mission"] = mission;
        parameters["Character"] = character;
        
        Facebook.Unity.FB.LogAppEvent("EndOfRun", 0, parameters);
    }

    /// <summary>
    /// Reports a Facebook purchase of price in currencyISO, with the same extra parameters as
    /// LogFBEvent, and is deferred in the same way.
    /// </summary>
    public void LogFBPurchase(float price, string currencyISO, string product)
    {
        if (isReady)
        {
            Dictionary<string, object> parameters = GetFacebookParameters();
            parameters.Add("Product", product);
            
            Facebook.Unity.FB.LogPurchase(price, currencyISO, parameters);
        }
        else
        {
            stackedLogs.Enqueue(() => { LogFBPurchase(price, currencyISO, product); });
        }
    }

    /// <summary>
    /// Sends the SessionEndedData figures straight to Facebook, without the ready check.
    /// </summary>
    public void LogSessionEndedEvent()
    {
        Dictionary<string, object> parameters = SessionEndedData();
        Facebook.Unity.FB.LogAppEvent("SessionEnded", 1, parameters);
    }

    /// <summary>
    /// Snapshot of per-session and total counters, read from StatisticsManager at call time.
    /// </summary>
    public Dictionary<string, object> SessionEndedData()
    {
        var sm = SingletonMonoBehaviour<StatisticsManager>.Instance;
        var dict = new Dictionary<string, object> {
            {"VideosWatched", sm.VideosWatchedPerSession},
            {"SessionCount", sm.TotalSessionCount},
            {"TestInstance", sm.TestInstance},
            {"TotalInGameMinutesPlayed", sm.TotalMinutesPlayed},
            {"CountIIAP", sm.IAPCompleted},
            {"MissionsCompleted", sm.CompletedMissionCount},
            {"RunsCompleted", sm.SessionGamesCount},
            {"MaxScore", sm.SessionHighScore},
            {"CharactersPlayed", sm.SessionCharactersCount},
            {"TotalCharactersOwned", sm.TotalCharactersOwned}
        };
        return dict;
    }
    
    void OnApplicationQuit()
    {
        // When a daily log is due, sends the game date as the product and records that date as
        // LastDailyLog.
        if (SingletonMonoBehaviour<StatisticsManager>.Instance.IsDailyLog)
        {
            LogFBEvent("DailyLog", SingletonMonoBehaviour<GameManager>.Instance.Date.ToShortDateString());
            SingletonMonoBehaviour<StatisticsManager>.Instance.LastDailyLog = SingletonMonoBehaviour<GameManager>.Instance.Date;
        }
    }

    void OnApplicationPause(bool paused)
    {
		var stats = SingletonMonoBehaviour<StatisticsManager>.Instance;
        // Going to the background logs a session end. Coming back logs a session start with the
        // same ten figures and activates the Facebook app.
        if(paused)
        {
			var endSessionData = new Dictionary<string, object>{
				{"OwnedSkins", SingletonMonoBehaviour<ShopManager>.Instance.UnlockedCharacters.Count},
				{"MissionProgress", stats.TotalMissionProgress},
				{"AchievementProgress", stats.AchievementsUnlocked},
				{"VideosWatched_MultiplyPoints", stats.MultiplierVideosWatched},
				{"IAPPurchases", stats.IAPCompleted},
				{"NumberOfRuns", stats.GamesCount},
				{"SumLengthOfRun", stats.TotalGameTime.TotalSeconds},
				{"NCoins", stats.Coins},
				{"NReviveToken", stats.ReviveTokens},
				{"NHeadstarts", stats.Headstarts}
			};
			LogEvent(EVENT_SESSION_END, endSessionData);        
        }
        else
        {
			var startSessionData = new Dictionary<string, object>{
				{"OwnedSkins", SingletonMonoBehaviour<ShopManager>.Instance.UnlockedCharacters.Count},
				{"MissionProgress", stats.TotalMissionProgress},
				{"AchievementProgress", stats.AchievementsUnlocked},
				{"VideosWatched_MultiplyPoints", stats.MultiplierVideosWatched},
				{"IAPPurchases", stats.IAPCompleted},
				{"NumberOfRuns", stats.GamesCount},
				{"SumLengthOfRun", stats.TotalGameTime.TotalSeconds},
				{"NCoins", stats.Coins},
				{"NReviveToken", stats.ReviveTokens},
				{"NHeadstarts", stats.Headstarts}
			};
        	LogEvent(EVENT_SESSION_START, startSessionData);
			if(Facebook.Unity.FB.IsInitialized)
			{
				Facebook.Unity.FB.ActivateApp();
			}
			else
			{
				// If the SDK is not yet initialised, activation waits for the Init callback.
				Facebook.Unity.FB.Init(()=>{Facebook.Unity.FB.ActivateApp();}, null);
			}
        }
    }

    #region Private

    /// <summary>
    /// Runs when geodata arrives; a null argument means no country is known. It gathers client info
    /// for the web client, seeds commonData, clears the event cache and starts the event logger
    /// session, then marks the manager ready and replays queued calls.
    /// </summary>
    public void OnGeodataReady(Geodata.DataModel geodata)
    {
        string appVersion = Application.version;
        
        string platformId = SingletonMonoBehaviour<OnlineSettingsManager>.Instance.PlatformIdToString();
        string deviceModel = SystemInfo.deviceModel;
        string osName = SystemInfo.operatingSystem.ToString();
        // Splits a leading word-and-space name from a dotted version: "Android OS 8.0.0 / API-26"
        // gives "Android OS" and "8.0.0".
        string osNamePattern = @"^([a-zA-Z\s]*)\s([0-9\.]*)";
        System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(osName, osNamePattern);
        // Fallbacks used when the OS string does not match the pattern.
        string osGroupVersion = "1.0";
        string osGroupName = "Unknown";

        if(m.Success)
        {
            osGroupName = m.Groups[1].ToString();
            osGroupVersion = m.Groups[2].ToString();
        }
        
        string userLanguageCode = OnlineSettingsManager.Get2LetterISOCodeFromSystemLanguage();
        
        string userCountryCode = "Unknown";
        // Null geodata keeps the country as Unknown and leaves userCountry unchanged.
        if (geodata != null) 
        {
            userCountryCode = geodata.country_code;
            userCountry = userCountryCode;
        }
        
        var userTimeZone = System.TimeZone.CurrentTimeZone.GetUtcOffset(System.DateTime.Now);
        // Offset in hours, fractional where needed: UTC+05:30 gives 5.5.
        float userTimeZoneOffset = (float)userTimeZone.TotalHours;

        WebClient.timeout = 10f;
        WebClient.ClearCache(WebClient.ClearCacheFlags.Expired | WebClient.ClearCacheFlags.Old, 2419200f);
        
        Seltalio.Common.Backend.SeltalioWebClient.InitWithClientInfo (KILO_APPID, appVersion, platformId, deviceModel, osGroupName, osGroupVersion, userLanguageCode, userCountryCode, userTimeZoneOffset);
        // Later settings downloads refresh the test fields in commonData.
        SingletonMonoBehaviour<OnlineSettingsManager>.Instance.OnSettingsDownloaded += OnlineSettingsDownloaded;
        
        Settings settings = OnlineSettingsManager.Settings;

        // These entries go out with every later LogEvent call; GetFacebookParameters also reads
        // TestInstance and TestVariation.
        commonData.Add("FacebookConnected", Facebook.Unity.FB.IsLoggedIn);
        commonData.Add("TestInstance", settings.TestInstance);
        commonData.Add("TestVariation", settings.TestVariation);
        commonData.Add("Name", settings.Name);
        commonData.Add("ENV", ENVIRONMENT);
        
        System.IO.DirectoryInfo eventCacheDir = new System.IO.DirectoryInfo(Application.temporaryCachePath + "/Analytics");
        // Either branch ends with an empty directory, so events cached by earlier runs are dropped
        // before the event logger starts.
        if (eventCacheDir.Exists)
        {
            System.IO.Directory.Delete(eventCacheDir.ToString(), true);
            eventCacheDir.Create();
        }
        else
        {
            eventCacheDir.Create();
        }

        EventLogger.instance.Init(new System.Uri(KILO_LOG_BASEURL), Application.temporaryCachePath + "/Analytics/", DeviceInfo.UUID, 300, 2419200);
        EventLogger.instance.StartOrResumeSession();

        // isReady must be set before the drain. Each replayed closure calls its Log method again,
        // and while not ready that method would enqueue itself, so the loop would never end.
        isReady = true;
        while (stackedLogs.Count > 0)
        {
            System.Action stackedAction = stackedLogs.Dequeue();
            stackedAction();
        }
    }

    /// <summary>
    /// Keeps commonData in step with newly downloaded settings, so later events carry the current
    /// test values.
    /// </summary>
    private void OnlineSettingsDownloaded()
    {
        Settings settings = OnlineSettingsManager.Settings;
        commonData["TestInstance"] = settings.TestInstance;
        commonData["TestVariation"] = settings.TestVariation;
        commonData["Name"] = settings.Name;
    }

    /// <summary>
    /// Install time from the Android side, read by epoch2date as seconds since the Unix epoch.
    /// </summary>
    long GetInstallDate()
    {
        return AndroidPlugin.Instance.CallStatic<long>("com.veltano.android.CustomApplication", "getInstallDate");
    }

    Dictionary<string, object> GetFacebookParameters()
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        int installTimeInUnix = (int)GetInstallDate();

        System.DateTime installTime = epoch2date(installTimeInUnix);
        parameters.Add("DateOfInstall", installTime);

        StatisticsManager statisticsManager = SingletonMonoBehaviour<StatisticsManager>.Instance;
        System.DateTime firstLaunchTime = statisticsManager.FirstLaunchTime;
        
        // Whole days between install and first launch, cut toward zero: 2 days 20 hours gives 2.
        parameters.Add("InstallLaunchDiff", (int)(firstLaunchTime - installTime).TotalDays);

        // These keys exist only after OnGeodataReady, which is why the callers check isReady
        // first.
        parameters.Add("TestInstance", commonData["TestInstance"]);
        parameters.Add("TestVariation", commonData["TestVariation"]);

        parameters.Add("CountIAP", statisticsManager.IAPCompleted);
        parameters.Add("TotalSessions", statisticsManager.GamesCount);
        parameters.Add("TotaInGameMinutesPlayed", statisticsManager.TotalGameTime.TotalMinutes);
        parameters.Add("MissionsCompleted", statisticsManager.TotalMissionProgress);

        return parameters;
    }
    
    System.DateTime epoch2date(int epoch)
    {
        // Treats epoch as seconds in UTC: 86400 gives one day after the epoch.
        return new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddSeconds(epoch);
    }

    public const string END_OF_RUN = "End_Of_Run";
    public const string SESSION_ENDED = "Session_Ended";

    #endregion
}
