using System;
using Xunit;

/// <summary>Daily challenge (drawn at boot, checked at each run's end, popup) and the daily leaderboard against the bots.</summary>
public class DailyChallengeTests
{
    private const string LowBots = "saved_bots=[{\"name\":\"Mia F.\",\"score\":3,\"idChar\":6,\"idSkin\":5},{\"name\":\"Hugo W.\",\"score\":5,\"idChar\":2,\"idSkin\":5},{\"name\":\"Maya P.\",\"score\":8,\"idChar\":2,\"idSkin\":5}]";

    private const string WeakBots = "saved_bots=[{\"name\":\"Mia F.\",\"score\":0,\"idChar\":6,\"idSkin\":5},{\"name\":\"Hugo W.\",\"score\":0,\"idChar\":2,\"idSkin\":5},{\"name\":\"Maya P.\",\"score\":0,\"idChar\":2,\"idSkin\":5}]";

    private static DailyChallengeManager Daily
    {
        get { return SingletonMonoBehaviour<DailyChallengeManager>.Instance; }
    }

    #region Jobs

    [Fact]
    public void DailyChallenge_IsDrawnAtBootAndSavedForADay()
    {
        Play.Boot();

        Mission saved = Daily.SavedMission;
        Assert.NotNull(saved);
        Assert.True(Daily.IsChallengeActive);
        Assert.InRange(Daily.SecondsLeftToCompleteChallenge, 86000f, 86400f);
        Assert.Equal(Condition.PropertyType.SpecificCharacter, saved.Objectives[0].Property);
        Assert.Equal(0f, saved.Objectives[0].Value); // the random pick among the bought characters: the only one
    }

    [Fact]
    public void DailyChallenge_PopupOpensAtBootOnlyAfterTheFirstGames()
    {
        string challenge = "active_challenge=" + ChallengeJson(0, DateTime.Now.AddMinutes(-1));
        Play.Boot("games_count=1", challenge);
        Assert.DoesNotContain("DailyChallangePopUp", Play.Run("wait 1", "screen"));

        Play.Boot("games_count=3", challenge);
        string popup = Play.Run("wait 1", "screen");
        Assert.Contains("[DailyChallangePopUp(Clone)]", popup);
        Assert.Contains("timerLabel: ENDS IN 23:5", popup);
        Assert.DoesNotContain("Exception", popup);
    }

    [Fact]
    public void DailyChallenge_BootAfterTheFirstGamesWithNoneSavedDrawsOne()
    {
        Assert.DoesNotContain("Exception", Play.Capture(() => Play.Boot("games_count=3")));
        Assert.True(Daily.SavedMission.IsActive);
    }

    [Fact]
    public void DailyChallenge_RunEndChecksItsConditionsOnceAndCompletesIt()
    {
        Play.Boot("games_count=1", "active_challenge=" + ChallengeJson(0, DateTime.Now.AddMinutes(-1)));
        Play.Run("tap");
        MissionTests.TakeStrawberry();
        MissionTests.EndRunToResult();

        Assert.True(Play.Stats.IsDailyCompleted);
        Assert.True(Daily.SavedMission.IsComplete);
        Assert.Equal(1f, Daily.SavedMission.Objectives[1].registeredValue);
        Assert.True(Daily.SavedMission.Rewards[0].claimed);
    }

    [Fact]
    public void DailyChallenge_CompletedPopupClaimsAFreeSpinAndDrawsTheNextChallenge()
    {
        string completed = ChallengeJson(0, DateTime.Now.AddMinutes(-1)).Replace("\"IsComplete\":false", "\"IsComplete\":true");
        Play.Boot("games_count=3", "daily_complete=1", "active_challenge=" + completed);
        Assert.Contains("[DailyChallangePopUp(Clone)]", Play.Run("wait 1", "screen"));

        string spin = Play.Run("click mainButton", "wait 2", "screen");

        Assert.Contains("[RoulettePanelPopup(Clone)]", spin);
        Assert.False(Play.Stats.IsDailyCompleted);
        Assert.False(Daily.SavedMission.IsComplete);
    }

    [Fact]
    public void DailyChallenge_CompletedPopupClickDrawsTheNextChallengeADayOn()
    {
        string completed = ChallengeJson(0, DateTime.Now.AddMinutes(-1)).Replace("\"IsComplete\":false", "\"IsComplete\":true");
        Play.Boot("games_count=3", "daily_complete=1", "active_challenge=" + completed);

        Play.Run("wait 1", "click mainButton", "wait 1");

        Assert.InRange(Daily.SavedMission.DateToActivate, DateTime.Now.AddHours(23), DateTime.Now.AddHours(24));
    }

    [Fact]
    public void Leaderboard_BeatingTheBotsGivesTheChestRewardOnce()
    {
        Play.Boot(MissionTests.With(Play.PastOnboarding, "coins=200", LowBots));
        string board = Play.Run("screen");
        AssertInOrder(board, "Name: Maya P.", "Name: Hugo W.", "Name: Mia F.", "Name: ME");

        Play.Run("click closeButton", "wait 1", "tap");
        RunTests.Fly(3f); // past the bots' scores
        Play.Run("wait 3");
        int coins = 0;
        for (int i = 0; i < 30 && !Play.Run("screen").Contains("[LeaderBoardPanel(Clone)]"); i++)
        {
            coins = Play.Stats.Coins;
            Play.Run("wait 1", "click closeButton");
        }
        board = Play.Run("screen");

        AssertInOrder(board, "Name: ME", "Name: Maya P.");
        Assert.Equal(coins + 60, Play.Stats.Coins);
        Assert.Equal(2, Play.Stats.Headstarts);
        Assert.Equal(12, Play.Stats.ReviveTokens);
        Assert.True(Play.Stats.IsDailyChallengeCompleted);

        // once: the next run beating them again opens no board and gives nothing
        Play.Run("click closeButton", "wait 2", "click PlayButton");
        coins = Play.Stats.Coins;
        RunTests.Fly(3f);
        string end = Play.Run("wait 3") + MissionTests.EndRunToResult();
        Assert.DoesNotContain("LeaderBoardPanel", end);
        Assert.InRange(Play.Stats.Coins - coins, 0, 59);
    }

    [Fact]
    public void Leaderboard_ChestIsGivenAfterTheFruitChallengeIsDone()
    {
        string fruitsDone = ChallengeJson(0, DateTime.Now.AddHours(-1)).Replace("\"IsComplete\":false", "\"IsComplete\":true");
        Play.Boot(MissionTests.With(Play.PastOnboarding, "games_count=1", "highscore=1000", WeakBots, "daily_complete=1", "active_challenge=" + fruitsDone));
        Play.Run("click closeButton", "wait 1", "tap");
        MissionTests.EndRunToResult();

        Assert.True(Play.Stats.IsDailyCompleted);
        Assert.True(Play.Stats.IsDailyChallengeCompleted); // set with the chest's reward
    }

    [Fact]
    public void Leaderboard_AfterTheChestANewDayOpensAtTheStartScreenAndCountsALowerRun()
    {
        Play.Boot(MissionTests.With(Play.PastOnboarding, "games_count=1", "highscore=1000"));
        Play.Run("click closeButton", "wait 1");
        // the day ends after a chest and a best of 50 earlier in this session
        Play.Stats.SessionHighScore = 50;
        Play.Stats.DailyScore = 50;
        Play.Stats.IsDailyChallengeCompleted = true;
        Play.Stats.LastDailyChallengeTimer = DateTime.Now.AddMinutes(-1);

        string board = Play.Run("click SettingsButton", "wait 1", "click Back", "wait 1", "screen");
        Assert.Contains("Name: ME\n  Score: 0", board.Replace("\r", ""));

        Play.Run("click closeButton", "wait 1", "tap");
        MissionTests.EndRunToResult();
        Assert.InRange(Play.Stats.DailyScore, 1, 49);
    }

    #endregion

    #region Rules

    [Fact]
    public void DailyChallenge_WrongCharacterRunCountsNothing()
    {
        Play.Boot("games_count=1", "active_challenge=" + ChallengeJson(5, DateTime.Now.AddMinutes(-1)));
        Play.Run("tap");
        Play.Stats.PickUpStrawberries = 1;
        MissionTests.EndRunToResult();

        Assert.False(Play.Stats.IsDailyCompleted);
        Assert.Equal(0f, Daily.SavedMission.Objectives[1].registeredValue);
    }

    [Fact]
    public void DailyChallenge_OverADayOldIsReplaced()
    {
        DateTime old = DateTime.Now.AddDays(-2);
        Play.Boot("games_count=1", "daily_complete=1", "active_challenge=" + ChallengeJson(0, old));

        // redrawn a day later each time until the challenge is less than a day old
        Assert.True(Daily.SavedMission.DateToActivate > old.AddDays(1));
        Assert.InRange(Daily.SecondsLeftToCompleteChallenge, 1f, 86400f);
        Assert.False(Daily.SavedMission.IsComplete);
        Assert.False(Play.Stats.IsDailyCompleted);
    }

    [Fact]
    public void Leaderboard_BotsAndThePlayerAreMadePastLevelTwoAndTheDailyScoreGoesOnThePlayersRow()
    {
        Play.Boot(Play.PastOnboarding);
        FBManager fb = SingletonMonoBehaviour<FBManager>.Instance;

        Assert.Equal(3, fb.fakeFBUsers.Count);
        Assert.Contains("\\\"isReal\\\":false", Play.Run("prefs saved_bots"));
        Assert.Equal("ME", fb.FBUser.name);

        SingletonMonoBehaviour<GameManager>.Instance.UpdateDailyChallenge(42);
        Assert.Equal(42, fb.FBUser.score);
        Assert.Equal(42, fb.FBUser.fbldb.score);
    }

    [Fact]
    public void Leaderboard_BotsAreMadeWhenTheLevelPassesTwoDuringTheSession()
    {
        Play.Boot("games_count=1", "level=2", "total_experience-key=60", "highscore=500");
        FBManager fb = SingletonMonoBehaviour<FBManager>.Instance;
        FacebookUser player = fb.FBUser;
        Assert.Empty(fb.fakeFBUsers);

        Play.Stats.TotalExperience = 90; // level 3, shown by the level display of the start screen
        Play.Run("wait 0.1");
        Assert.Equal(3, Play.Stats.Level);
        Assert.Equal(3, fb.fakeFBUsers.Count);
        Assert.Same(player, fb.FBUser);
    }

    [Fact]
    public void Leaderboard_ANewDayBelowLevelThreeShowsThePlayerAloneUntilTheBotsAreMade()
    {
        string boot = Play.Capture(() => Play.Boot(MissionTests.With(Play.PastOnboarding, "games_count=1", "level=2", "total_experience-key=60")));

        Assert.DoesNotContain("Exception", boot);
        Assert.Contains("Name: ME", Play.Run("screen"));
        Assert.True(Play.Stats.LeaderboardDisplayedOnEnable);
        Assert.NotNull(Play.Copter);

        // level 3 in the same session: the board opened again shows the new bots
        Play.Stats.TotalExperience = 90;
        Play.Stats.LeaderboardDisplayedOnEnable = false;
        string board = Play.Run("wait 0.1", "click closeButton", "wait 1", "click SettingsButton", "wait 1", "click Back", "wait 1", "screen");
        Assert.Contains("Name: " + SingletonMonoBehaviour<FBManager>.Instance.fakeFBUsers[0].name, board);
    }

    #endregion

    #region Helpers

    /// <summary>Collect one strawberry in a run with the given character.</summary>
    private static string ChallengeJson(int character, DateTime dateToActivate)
    {
        return "{\"ID\":3,\"Description\":\"missions.collect.strawberries\",\"Objectives\":[" +
               "{\"Property\":9,\"Operator\":2,\"Value\":" + character + ",\"Incremental\":false}," +
               "{\"Property\":27,\"Operator\":0,\"Value\":1,\"Incremental\":true}]," +
               "\"Rewards\":[{\"Reward\":0,\"Amount\":0}],\"IsComplete\":false,\"HasBeenShowed\":true," +
               "\"DateToActivate\":\"" + dateToActivate.ToString("o") + "\"}";
    }

    private static void AssertInOrder(string text, params string[] parts)
    {
        int at = -1;
        foreach (string part in parts)
        {
            int next = text.IndexOf(part, at + 1, StringComparison.Ordinal);
            Assert.True(next > at, "'" + part + "' not after the previous one in:\n" + text);
            at = next;
        }
    }

    #endregion
}
