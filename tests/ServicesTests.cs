using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Facebook.Unity;
using UnityEngine;
using Xunit;

/// <summary>
/// The services around the game: multiplier video, Facebook, Game Center / Play Games and COPPA, local notifications,
/// rate and follow, analytics and online settings, and the popups they join.
/// </summary>
public class ServicesTests
{
    #region Helpers

    /// <summary>Boots with the settings server serving the given JellySettings.json.</summary>
    internal static void BootServing(string json, params string[] prefs)
    {
        string folder = Path.Combine(Path.GetTempPath(), "jellycopter-settings-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "JellySettings.json"), json);
        string served = Environment.GetEnvironmentVariable("JELLY_SETTINGS_DIR");
        Environment.SetEnvironmentVariable("JELLY_SETTINGS_DIR", folder);
        try
        {
            Play.Boot(prefs);
        }
        finally
        {
            Environment.SetEnvironmentVariable("JELLY_SETTINGS_DIR", served);
        }
    }

    /// <summary>Boots with the machine's region set by the culture (Geodata and PreciseLocale answer from it).</summary>
    private static void BootIn(string culture, bool online, params string[] prefs)
    {
        CultureInfo current = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo(culture);
        CultureInfo.CurrentCulture.ClearCachedData();
        try
        {
            Play.Boot(online, prefs);
        }
        finally
        {
            CultureInfo.CurrentCulture = current;
            current.ClearCachedData();
        }
    }

    private static string Label(string screen, string name)
    {
        foreach (string line in screen.Split('\n'))
        {
            if (line.Trim().StartsWith(name + ":"))
            {
                return line.Trim().Substring(name.Length + 1).Trim();
            }
        }
        return null;
    }

    private static string AnalyticsLog()
    {
        return File.ReadAllText(Path.Combine(Application.temporaryCachePath, "analytics.log"));
    }

    #endregion

    #region Jobs

    [Fact]
    public void Multiplier_VideoStartsCountdownAndDoublesCandies()
    {
        Play.Boot();
        string output = Play.Run("click MultiplierButton", "wait 1");
        Assert.Contains("[ads]", output);
        Assert.Contains("[notification]", output);
        Assert.Contains("Double score is ready!", output);
        Assert.True(Play.Stats.IsDoubleCandiesActive);
        Assert.Equal("02:59", Label(Play.Run("screen"), "MultiplierLabel"));

        Thread.Sleep(1100);
        Assert.Contains(Label(Play.Run("wait 0.1", "screen"), "MultiplierLabel"), new[] { "02:58", "02:57" }); // or the next second on a busy machine

        // a candy picked meanwhile (PickupChunkPrefabLink.GetReward) counts double
        Play.Stats.Coins += OnlineSettingsManager.Settings.CoinPickup;
        Assert.Equal(2, Play.Stats.Coins);

        // cooling down: no second video
        Assert.DoesNotContain("[ads]", Play.Run("click MultiplierButton", "wait 1"));
    }

    [Fact]
    public void Facebook_PopupLogInEndsSignedOutWithoutReward()
    {
        Play.Boot();
        Play.Run("click ShopButton", "wait 1", "drag scrollView -3600", "wait 1");
        Assert.Contains("CharacterName: OFFICER DONUT", Play.Run("screen"));

        Assert.Contains("[FacebookPopUp(Clone)]", Play.Run("click faceBook", "wait 1", "screen"));
        Assert.Contains("cancelled", Play.Run("click mainButton", "wait 1"));
        Assert.False(FB.IsLoggedIn);
        Assert.False(Play.Stats.IsLoggedToFacebook);
        Assert.Equal(0, Play.Stats.Coins);
        Assert.Equal(GameState.Characters, Play.State);
        Assert.Contains("buttons: faceBook", Play.Run("screen"));
        FBManager fb = SingletonMonoBehaviour<FBManager>.Instance;
        Assert.Same(fb.myOfflineUser, fb.FBUser);
    }

    [Fact]
    public void GameCenter_CoppaUserGetsPopupInsteadOfLeaderboard()
    {
        Play.Boot();
        Assert.Contains("[social] Google Play Games sign-in", Play.Run("click LeaderboardButton", "wait 1"));

        Play.Boot("user_age=10");
        Assert.True(SingletonMonoBehaviour<COPPAManager>.Instance.IsCoppaBehaviour);
        string output = Play.Run("click LeaderboardButton", "wait 1", "screen");
        Assert.DoesNotContain("[social]", output);
        Assert.Contains("The leaderboard is not available right now.", output);

        // and no share link
        Assert.DoesNotContain("shareButton", Play.Run("click closeButton", "wait 1", "click ShopButton", "wait 1", "screen"));
    }

    [Fact]
    public void Notifications_ScheduledOnPauseCancelledOnResume()
    {
        Play.Boot("IsNotificationsRegistered=1");
        string paused = Play.Run("pause");
        Assert.Contains("[notification] #0", paused);
        Assert.Contains("Double score is ready!", paused);
        Assert.Contains("[notification] #1", paused);
        Assert.Contains("Your free chest is ready!", paused);

        string resumed = Play.Run("resume");
        Assert.Contains("[notification] #0 cancelled", resumed);
        Assert.Contains("[notification] #1 cancelled", resumed);
    }

    [Fact]
    public void RateAndFollow_OpenTheirLinksAndAreNotOfferedAgain()
    {
        Play.Boot();
        RateMeManager rateMe = SingletonMonoBehaviour<RateMeManager>.Instance;
        ProposalManager proposals = SingletonMonoBehaviour<ProposalManager>.Instance;

        Assert.Contains("[url] market://details?id=com.veltano.jellycopter", Play.Capture(rateMe.RateAppAction));
        Assert.False(rateMe.IsRateMeAvalaible);
        Assert.False(proposals.IsRateUsAvailable);

        Assert.Contains("[url] https://twitter.example/studio", Play.Capture(() => rateMe.FollowAction(ProposalMenuType.Twitter)));
        Assert.Contains("[url] https://twitter.example/partner", Play.Capture(() => rateMe.FollowAction(ProposalMenuType.Twitter)));
        Assert.DoesNotContain("[url]", Play.Capture(() => rateMe.FollowAction(ProposalMenuType.Twitter)));
        Assert.False(proposals.IsFollowTwitter);
    }

    [Fact]
    public void Analytics_RunEndWritesFlightEventAndServedSettingsAreUsed()
    {
        BootServing("{ \"Name\": \"Served\", \"FileVersion\": \"7\" }", "games_count=1");
        Play.Run("tap", "wait 3", "click closeButton", "wait 2", "click closeButton", "wait 2");
        Assert.Equal(GameState.Result, Play.State);
        string log = AnalyticsLog();
        Assert.Contains("seltalio FlightEvent", log);
        Assert.Contains("\"Name\":\"Served\"", log);
        Assert.Contains("fb FlightEvent", log);
        Assert.Contains("flurry UI_Screen_GameoverUI", log);
    }

    #endregion

    #region Rules


    [Fact]
    public void Multiplier_BoostEndsIntoCooldownAndCandiesCountOnce()
    {
        BootServing("{ \"MultiplierBoostTime\": 0 }");
        Play.Run("click MultiplierButton", "wait 1");
        string label = Label(Play.Run("wait 0.1", "screen"), "MultiplierLabel");

        Assert.StartsWith("59:", label);
        Assert.False(Play.Stats.IsDoubleCandiesActive);
        Play.Stats.Coins += OnlineSettingsManager.Settings.CoinPickup;
        Assert.Equal(1, Play.Stats.Coins);

        // a tap in the cooldown leaves no reward handler: the coin shop's video does not start the boost
        Play.Run("click MultiplierButton", "wait 1", "click coinButton", "wait 1", "click adToCoins", "wait 1");
        Assert.Equal(21, Play.Stats.Coins);
        Assert.Equal(1, Play.Stats.BonusTimes);
    }

    [Fact]
    public void Multiplier_OfflineShowsNoInternetPopup()
    {
        Play.Boot();
        string output = Play.Run("net off", "click MultiplierButton", "wait 1", "screen", "net on");
        Assert.DoesNotContain("[ads]", output);
        Assert.Contains("[GenericPanelPopup(Clone)]", output);
        Assert.False(Play.Stats.IsDoubleCandiesActive);

        // nor does the offline tap leave one for the next video
        Play.Run("click mainButton", "wait 1", "click coinButton", "wait 1", "click adToCoins", "wait 1");
        Assert.Equal(20, Play.Stats.Coins);
        Assert.False(Play.Stats.IsDoubleCandiesActive);
    }

    [Fact]
    public void OnlineSettings_UnreachableServerKeepsTheDefaults()
    {
        Play.Boot();
        Play.Run("net off");
        try
        {
            Assert.Equal(180, OnlineSettingsManager.Settings.MultiplierBoostTime);
        }
        finally
        {
            Play.Run("net on");
        }

        BootServing("{ not json");
        Assert.Equal(180, OnlineSettingsManager.Settings.MultiplierBoostTime);
        Assert.Equal("DefaultName", OnlineSettingsManager.Settings.Name);
    }

    [Fact]
    public void Coppa_ThresholdComesFromTheUsersCountry()
    {
        BootIn("en-US", true, "user_age=14");
        Assert.Equal(13, SingletonMonoBehaviour<COPPAManager>.Instance.ageTreshold);
        Assert.False(SingletonMonoBehaviour<COPPAManager>.Instance.IsCoppaBehaviour);

        BootIn("de-DE", true, "user_age=14");
        Assert.Equal(16, SingletonMonoBehaviour<COPPAManager>.Instance.ageTreshold);
        Assert.True(SingletonMonoBehaviour<COPPAManager>.Instance.IsCoppaBehaviour);

        // offline the country is the device's locale
        BootIn("en-US", false, "user_age=14");
        Assert.False(SingletonMonoBehaviour<COPPAManager>.Instance.IsCoppaBehaviour);

        BootIn("de-DE", true);
        Assert.False(SingletonMonoBehaviour<COPPAManager>.Instance.IsCoppaBehaviour);
    }

    [Fact]
    public void Facebook_IncentiveLogInGoesOnToTheResultScreen()
    {
        Play.Boot("games_count=1");
        SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState = GameState.FacebookIncentive;
        Assert.Contains("[FacebookPopUp(Clone)]", Play.Run("wait 1", "screen"));

        Assert.Contains("cancelled", Play.Run("click mainButton", "wait 1"));
        Assert.Equal(GameState.Result, Play.State);
        Assert.Equal(0, Play.Stats.Coins);
    }

    [Fact]
    public void Facebook_IncentiveComesAfterTheSessionsCountedAtEachStart()
    {
        // the day's leaderboard is done, so no run's score opens it instead
        string dayDone = "last_daily_challenge=\"" + DateTime.Now.AddHours(1).ToBinary() + "\"";
        Play.Boot(MissionTests.With(Play.PastOnboarding, "games_count=1", "highscore=1000", "is_daily_challenge_completed=1", dayDone,
            "total_session_count=4", "fb_session_appereance=0"));
        Assert.Equal(5, Play.Stats.TotalSessionCount);

        string seen = Play.Run("tap", "wait 5", "click closeButton", "wait 1", "screen");
        for (int run = 1; run < 4 && !seen.Contains("[FacebookPopUp(Clone)]"); run++)
        {
            seen = Play.Run("click PlayButton", "wait 5", "click closeButton", "wait 1", "screen");
        }
        Assert.Contains("[FacebookPopUp(Clone)]", seen);
    }

    [Fact]
    public void Facebook_ResultProposalLogsIn()
    {
        Play.Boot("games_count=1");
        Play.Run("tap", "wait 3", "click closeButton", "wait 2", "click closeButton", "wait 2");
        Assert.Contains("[fb] log-in", Play.Run("click FaceBookButton"));
        Assert.False(FB.IsLoggedIn);
    }

    [Fact]
    public void GameCenter_SignedOutReportsNoAchievementAndHasNoFriends()
    {
        Play.Boot();
        Assert.Equal(string.Empty, Play.Capture(() => SingletonMonoBehaviour<GameCenterManager>.Instance.ReportAchievementTries(1000)));
        Assert.Equal(string.Empty, Play.Stats.AchievementsUnlockedSet);
        Assert.Empty(SingletonMonoBehaviour<ScoreManager>.Instance.Friends);
    }

    [Fact]
    public void Notifications_SwitchedOffOrUnregisteredScheduleNothingOnPause()
    {
        Play.Boot("IsNotificationsRegistered=1", "LocalNotifyEnable=0");
        Assert.DoesNotContain("[notification] #", Play.Run("pause", "resume"));

        Play.Boot();
        Assert.DoesNotContain("[notification] #", Play.Run("pause", "resume"));
    }

    [Fact]
    public void ClosePopUp_BackKeyOnStartScreenAsksBeforeQuitting()
    {
        Play.Boot();
        Assert.Contains("QUIT GAME", Play.Run("key escape", "wait 1", "screen"));
        Assert.DoesNotContain("[quit]", Play.Run("click closeButton", "wait 1"));
        Assert.DoesNotContain("[ClosePopUp", Play.Run("screen"));

        Assert.Contains("QUIT GAME", Play.Run("key escape", "wait 1", "screen"));
        Assert.Contains("[quit]", Play.Run("click acceptButton"));
    }

    [Fact]
    public void RewardPanel_ShowsTokensGained()
    {
        Play.Boot();
        Play.Stats.ReviveTokens += 2;
        string screen = Play.Run("wait 0.2", "screen");
        Assert.Contains("[RewardPanel(Clone)]", screen);
        Assert.Contains("amountLabel: " + Play.Stats.ReviveTokens, screen);
        Assert.DoesNotContain("[RewardPanel", Play.Run("wait 3", "screen"));
    }

    [Fact]
    public void NewCharacterUnlockedPopUp_OpensOnStartScreenForANewCharacter()
    {
        Play.Boot("onboarding_expired=1");
        ShopManager shop = SingletonMonoBehaviour<ShopManager>.Instance;
        shop.AvailableCharacters[3].isNewCharacter = true;
        Play.Stats.AvailableCharacterAmount = 1;
        shop.CheckAvailableDiferences();

        string screen = Play.Run("click SettingsButton", "wait 1", "click Back", "wait 1", "screen");
        Assert.Contains("[NewCharacterUnlockedPopUp(Clone)]", screen);
        Assert.Contains("NEW CHARACTER UNLOCKED!", screen);
        Assert.False(shop.ShowNewCharacter);
    }

    #endregion
}
