using System;
using System.Collections.Generic;
using Xunit;

/// <summary>Missions (onboarding, regular, claim, skip, next-mission timer), experience and level up.</summary>
public class MissionTests
{
    #region Jobs

    [Fact]
    public void Missions_FirstOnboardingMissionCompletedByItsFruitIsClaimedAndNextShown()
    {
        Play.Boot("games_count=1");
        Play.Run("tap");
        Assert.Contains("MissionProgressLabel: COLLECT 0/1 STRAWBERRIES", EndRunToResult());

        Play.Run("click PlayButton");
        TakeStrawberry(); // the one the first onboarding mission asks for
        string result = EndRunToResult();

        Assert.Equal(GameState.Result, Play.State);
        Assert.Contains("MissionProgressLabel: COLLECT 0/1 GRAPES", result);
        Assert.Equal(1, Play.Stats.OnboardingCount);
        Assert.Equal(20, Play.Stats.Experience);
        Assert.Equal(20, Play.Stats.TotalExperience); // the claimed XP filled the level bar
        Assert.Contains("coins = 2", Play.Run("prefs coins")); // 20 for the mission (+ candies of the run)
    }

    [Fact]
    public void Missions_SkipSpendsCandiesAndRaisesThePrice()
    {
        Play.Boot(With(Play.PastOnboarding, "coins=200"));
        Play.Run("click closeButton", "wait 1", "tap");
        string result = EndRunToResult();
        Assert.Contains("CostSkipLabel: 10", result);
        int coins = Play.Stats.Coins;

        string skipped = Play.Run("click SkipMissionButton", "wait 1", "screen");

        Assert.Equal(coins - 10, Play.Stats.Coins);
        Assert.Contains("CostSkipLabel: 20", skipped);
        Assert.Contains("MissionProgressLabel", skipped);
    }

    [Fact]
    public void Missions_NextMissionTimerShowsWhileTheMissionWaits()
    {
        string pending = MissionJson(3, "missions.distance.reach", DateTime.Now.AddMinutes(10));
        Play.Boot(With(Play.PastOnboarding, "games_count=1", "active_mission=" + pending));
        Play.Run("click closeButton", "wait 1", "tap");
        string result = EndRunToResult();

        Assert.Contains("NextMissionTitle: NEXT MISSION IN", result);
        Assert.Contains("MissionNextTimerLabel: 00:09:", result);
    }

    [Fact]
    public void Experience_ClaimedXpLevelsUpAndLevelUpPopupGivesItsReward()
    {
        Play.Boot("games_count=1", "total_experience-key=30");
        Play.Run("tap");
        EndRunToResult(); // shows the first mission
        Play.Run("click PlayButton");
        TakeStrawberry();
        EndRunToResult();
        string popup = Play.Run("wait 2", "screen");

        Assert.Contains("[LevelUpPopup(Clone)]", popup);
        Assert.Contains("levelLabel: LEVEL 2", popup);
        Assert.Contains("tokenLabel: 1 TOKEN", popup); // Settings.LevelRewards[0]
        Assert.Equal(50, Play.Stats.TotalExperience);
        Assert.Equal(2, Play.Stats.Level);
        Assert.Equal(1.1f, Play.Stats.LevelMultiplier, 3);

        Play.Run("click mainButton", "wait 1");
        Assert.Contains("\"character_", Play.Run("prefs cloud_saved_game").Replace("character_helly", ""));
    }

    [Fact]
    public void Experience_BackKeyOnTheLevelUpPopupGivesItsRewardAndEndsTheFireworks()
    {
        Assert.Contains("tokenLabel: 1 LIVES", LevelUpAfterARun("total_experience-key=340", "level=6", "revive_tokens=3")); // level 7

        Play.Run("key escape", "wait 1");

        Assert.Equal(4, Play.Stats.ReviveTokens);
        Assert.DoesNotContain("high_score", Play.Run("wait 3"));
    }

    [Fact]
    public void Experience_TokenRewardWithEveryCharacterUnlockedGivesCandies()
    {
        Play.Boot();
        List<string> prefs = new List<string> { "total_experience-key=260" }; // level 6: a token
        foreach (ShopItemCharacter character in SingletonMonoBehaviour<ShopManager>.Instance.AvailableCharacters)
        {
            prefs.Add(character.ProductID + "=999");
        }
        string popup = LevelUpAfterARun(prefs.ToArray());
        Assert.Contains("tokenLabel: 5 CANDYS", popup);
        int coins = Play.Stats.Coins;

        Assert.DoesNotContain("Exception", Play.Run("click mainButton", "wait 1"));
        Assert.Equal(coins + 5, Play.Stats.Coins);
    }

    #endregion

    #region Rules

    [Fact]
    public void Condition_IncrementalAddsEachEvaluationUntilTheObjective()
    {
        Play.Boot();
        Condition pickups = new Condition(Condition.PropertyType.StrawberryPickUp, Condition.OperatorType.Higher, 2, true);
        Play.Stats.lastPickupTaken = new int[9];
        Play.Stats.lastPickupTaken[1] = 1;
        Assert.False(pickups.Evaluate());
        Assert.True(pickups.Evaluate());
        Assert.Equal(2f, pickups.registeredValue);

        // incremental distance counts only the score gained since the last evaluation
        Condition distance = new Condition(Condition.PropertyType.Distance, Condition.OperatorType.Higher, 30, true);
        Play.Stats.LastGameScore = 0;
        Play.Stats.PointsPickupsSession = 20;
        Assert.False(distance.Evaluate());
        Assert.False(distance.Evaluate());
        Play.Stats.PointsPickupsSession = 35;
        Assert.True(distance.Evaluate());
        Assert.Equal(35f, distance.registeredValue);
    }

    [Fact]
    public void Condition_HigherAndLowerKeepTheBestValueEqualDoesNot()
    {
        Play.Boot();
        Play.Stats.CurrentMaxValue = 0;
        Condition higher = new Condition(Condition.PropertyType.Coins, Condition.OperatorType.Higher, 5, false);
        Play.Stats.LastGameCoins = 7;
        Assert.True(higher.Evaluate());
        Play.Stats.LastGameCoins = 2;
        Assert.True(higher.Evaluate()); // the best value (7) stays

        Play.Stats.CurrentMaxValue = 0;
        Condition lower = new Condition(Condition.PropertyType.Coins, Condition.OperatorType.Lower, 3, false);
        Play.Stats.LastGameCoins = 2;
        Assert.True(lower.Evaluate());
        Play.Stats.LastGameCoins = 5;
        Assert.False(lower.Evaluate());
        Play.Stats.LastGameCoins = 1;
        Assert.False(lower.Evaluate()); // the best value (5) stays

        Condition equal = new Condition(Condition.PropertyType.Coins, Condition.OperatorType.Equal, 0, false);
        Play.Stats.LastGameCoins = 0;
        Assert.True(equal.Evaluate());
        Play.Stats.LastGameCoins = 1;
        Assert.False(equal.Evaluate());

        // each condition keeps its own best: many candies meet no distance
        Condition distance = new Condition(Condition.PropertyType.Distance, Condition.OperatorType.Higher, 300, false);
        Play.Stats.LastGameCoins = 400;
        Assert.True(new Condition(Condition.PropertyType.Coins, Condition.OperatorType.Higher, 5, false).Evaluate());
        Assert.False(distance.Evaluate());
    }

    [Fact]
    public void Mission_SpecificCharacterCountsNothingWithAnotherCharacter()
    {
        Play.Boot();
        Play.Stats.lastPickupTaken = new int[9];
        Play.Stats.lastPickupTaken[1] = 1;
        Condition strawberries = new Condition(Condition.PropertyType.StrawberryPickUp, Condition.OperatorType.Higher, 1, true);
        Mission mission = new Mission(50, "missions.collect.strawberries", new List<Condition>
        {
            new Condition(Condition.PropertyType.SpecificCharacter, Condition.OperatorType.Equal, 5, false),
            strawberries
        }, new List<MissionReward>());

        Play.Stats.LastCharacterID = 0;
        Assert.False(mission.CheckObjectives());
        Assert.Equal(0f, strawberries.registeredValue);

        Play.Stats.LastCharacterID = 5;
        Assert.True(mission.CheckObjectives());
        Assert.True(mission.IsComplete);
    }

    [Fact]
    public void MissionManager_CompletesOnlyShownActiveMissionsAndClaimGivesCandiesAndXp()
    {
        Play.Boot();
        MissionManager missions = SingletonMonoBehaviour<MissionManager>.Instance;
        Play.Stats.lastPickupTaken = new int[9];
        Play.Stats.lastPickupTaken[1] = 1;

        missions.Evaluate(); // the first onboarding mission has not been shown yet
        Assert.False(missions.CurrentMission.IsComplete);

        missions.CurrentMission.HasBeenShowed = true;
        missions.Evaluate();
        Assert.True(missions.SavedMission.IsComplete);

        int coins = Play.Stats.Coins;
        missions.ClaimRewards();
        Assert.Equal(coins + 20, Play.Stats.Coins);
        Assert.Equal(20, missions.expAmount);
        Assert.Equal(1, missions.CurrentMission.ID);
    }

    [Fact]
    public void MissionManager_RunEndCompletesDistanceMissionsAndCountsTheLastPickupOnce()
    {
        string twoStrawberries = MissionJson(9, "missions.collect.strawberries", DateTime.Now.AddDays(-1))
            .Replace("\"Property\":0,\"Operator\":0,\"Value\":300.0,\"Incremental\":false", "\"Property\":13,\"Operator\":0,\"Value\":2,\"Incremental\":true")
            .Replace("\"HasBeenShowed\":false", "\"HasBeenShowed\":true"); // shown on an earlier result
        Play.Boot(With(Play.PastOnboarding, "games_count=1", "active_mission=" + twoStrawberries));
        Play.Run("click closeButton", "wait 1", "tap");
        PickUp(1);
        EndRunToResult();
        Assert.False(SingletonMonoBehaviour<MissionManager>.Instance.SavedMission.IsComplete);
        Assert.Equal(1f, SingletonMonoBehaviour<MissionManager>.Instance.SavedMission.Objectives[0].registeredValue);

        string distance = MissionJson(3, "missions.distance.reach", DateTime.Now.AddDays(-1)).Replace("300.0", "20")
            .Replace("\"HasBeenShowed\":false", "\"HasBeenShowed\":true");
        Play.Boot(With(Play.PastOnboarding, "games_count=1", "active_mission=" + distance));
        Play.Run("click closeButton", "wait 1", "tap");
        Play.Stats.PointsPickupsSession = 25;
        EndRunToResult();
        Assert.Equal(1, Play.Stats.CompletedMissionCount);
    }

    [Fact]
    public void MissionClaim_BackKeyThenLeavesTheResultForTheStartScreen()
    {
        string distance = MissionJson(3, "missions.distance.reach", DateTime.Now.AddDays(-1)).Replace("300.0", "1")
            .Replace("\"HasBeenShowed\":false", "\"HasBeenShowed\":true");
        Play.Boot(With(Play.PastOnboarding, "games_count=1", "active_mission=" + distance));
        Play.Run("click closeButton", "wait 1", "tap");
        EndRunToResult();
        Assert.Equal(1, Play.Stats.CompletedMissionCount);

        Play.Run("wait 2", "key escape", "wait 1");
        Assert.Equal(GameState.TapToStart, Play.State);
    }

    [Fact]
    public void MissionManager_OnboardingMissionWithACharacterNotOwnedIsSkipped()
    {
        Play.Boot("games_count=1", "onboarding_count=6");
        ClaimShieldMission();
        Assert.Equal(1, Play.Stats.OnBoardingMissionsSaved); // the last one asks for Smelly Cat: the regular missions follow
        Assert.DoesNotContain(SingletonMonoBehaviour<MissionManager>.Instance.CurrentMission.Objectives, objective => objective.Property == Condition.PropertyType.SpecificCharacter);

        Play.Boot("games_count=1", "onboarding_count=6", "character_catacopter=3");
        ClaimShieldMission();
        Assert.Equal(7, SingletonMonoBehaviour<MissionManager>.Instance.CurrentMission.ID);
    }

    [Fact]
    public void MissionManager_SingleObjectiveWithACharacterNotOwnedIsSkipped()
    {
        const string served = "{ \"OnBoardingMissions\": [" +
            "{ \"ID\": 0, \"Objectives\": [{ \"Property\": 13, \"Operator\": 0, \"Value\": 1, \"Incremental\": true }], \"Rewards\": [] }," +
            "{ \"ID\": 1, \"Objectives\": [{ \"Property\": 9, \"Operator\": 2, \"Value\": 5 }], \"Rewards\": [] }," +
            "{ \"ID\": 2, \"Objectives\": [{ \"Property\": 10, \"Operator\": 0, \"Value\": 1, \"Incremental\": true }], \"Rewards\": [] }] }";
        ServicesTests.BootServing(served, "games_count=1");
        MissionManager missions = SingletonMonoBehaviour<MissionManager>.Instance;
        missions.CurrentMission.HasBeenShowed = true;
        PickUp(1);
        missions.ClaimRewards();

        Assert.Equal(2, missions.CurrentMission.ID); // not the one played with character 5
    }

    [Fact]
    public void MissionManager_MissionDrawnAgainInTheSessionStartsAnew()
    {
        Play.Boot(Play.PastOnboarding); // no game yet: each mission is active at once
        MissionManager missions = SingletonMonoBehaviour<MissionManager>.Instance;
        for (int i = 0; i <= OnlineSettingsManager.Settings.Missions.Length; i++) // one round after the boot's (drawn before the settings came)
        {
            missions.CurrentMission.HasBeenShowed = true;
            Play.Stats.PointsPickupsSession = 1000;
            Play.Stats.lastPickupTaken = new[] { 5, 5, 5, 5, 5, 5, 5, 5, 5 };
            missions.Evaluate();
            Assert.True(missions.CurrentMission.IsComplete);
            missions.ClaimRewards();
        }

        Assert.False(missions.CurrentMission.IsComplete); // completed earlier in this session
        Assert.Equal(0f, missions.CurrentMission.Objectives[0].registeredValue);
    }

    [Fact]
    public void MissionManager_SkippedMissionIsSavedActive()
    {
        Play.Boot(With(Play.PastOnboarding, "games_count=1", "coins=200"));
        MissionManager missions = SingletonMonoBehaviour<MissionManager>.Instance;

        missions.SkipMission();

        Assert.Equal(190, Play.Stats.Coins);
        Assert.True(missions.SavedMission.IsActive); // what the next start loads
    }

    [Fact]
    public void MissionManager_SkipIsRefusedWithoutEnoughCandies()
    {
        Play.Boot(With(Play.PastOnboarding, "coins=5"));
        MissionManager missions = SingletonMonoBehaviour<MissionManager>.Instance;
        string before = missions.SavedMission.Description + missions.SavedMission.ID;

        missions.SkipMission();

        Assert.Equal(5, Play.Stats.Coins);
        Assert.Equal(before, missions.SavedMission.Description + missions.SavedMission.ID);
    }

    #endregion

    #region Helpers

    /// <summary>Flies into the run's first strawberry (the onboarding pickup while the onboarding mission is on).</summary>
    internal static void TakeStrawberry()
    {
        RunTests.Fly(15f, () => Play.Stats.PickUpStrawberries > 0, "Score1Block");
        Assert.Equal(1, Play.Stats.PickUpStrawberries);
    }

    /// <summary>What the character registers when it takes a pickup (0 candy, 1 strawberry, 2 grape, 3 pineapple...).</summary>
    internal static void PickUp(int pickup)
    {
        Play.Stats.lastPickupTaken = new int[9];
        Play.Stats.lastPickupTaken[pickup] = 1;
        SingletonMonoBehaviour<MissionManager>.Instance.Evaluate();
    }

    /// <summary>Lets the character fall, skips Save Me, closes the high score popup; returns the result screen.</summary>
    internal static string EndRunToResult()
    {
        Play.Run("wait 3");
        for (int i = 0; i < 30 && Play.State != GameState.Result; i++)
        {
            Play.Run("wait 1", "click closeButton");
        }
        return Play.Run("wait 3", "screen");
    }

    /// <summary>Claims the shield mission of the onboarding, shown and completed.</summary>
    private static void ClaimShieldMission()
    {
        SingletonMonoBehaviour<MissionManager>.Instance.CurrentMission.HasBeenShowed = true;
        PickUp(4);
        SingletonMonoBehaviour<MissionManager>.Instance.ClaimRewards();
    }

    /// <summary>Past the onboarding with these prefs, a run completes the mission and its XP levels up; returns the screen.</summary>
    private static string LevelUpAfterARun(params string[] prefs)
    {
        string distance = MissionJson(3, "missions.distance.reach", DateTime.Now.AddDays(-1)).Replace("300.0", "1")
            .Replace("\"HasBeenShowed\":false", "\"HasBeenShowed\":true");
        Play.Boot(With(With(Play.PastOnboarding, "games_count=1", "active_mission=" + distance), prefs));
        Play.Run("click closeButton", "wait 1", "tap");
        EndRunToResult();
        return Play.Run("wait 2", "screen");
    }

    internal static string[] With(string[] prefs, params string[] more)
    {
        List<string> all = new List<string>(prefs);
        all.AddRange(more);
        return all.ToArray();
    }

    private static string MissionJson(int id, string description, DateTime dateToActivate)
    {
        return "{\"ID\":" + id + ",\"Description\":\"" + description + "\",\"Objectives\":[{\"Property\":0,\"Operator\":0,\"Value\":300.0,\"Incremental\":false}]," +
               "\"Rewards\":[{\"Reward\":0,\"Amount\":20.0},{\"Reward\":1,\"Amount\":20.0}],\"IsComplete\":false,\"HasBeenShowed\":false," +
               "\"DateToActivate\":\"" + dateToActivate.ToString("o") + "\"}";
    }

    #endregion
}
