using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// A run through the host: start, fly, pick up, die, Save Me, result, play again, pause, headstart, tutorial.
/// "games_count=1" skips the first run's tutorial hints; the copter is steered by reading its position.
/// </summary>
public class RunTests
{
    #region Jobs

    [Fact]
    public void RunCountsTheScoreWhileChunksStreamBy()
    {
        Play.Boot("games_count=1");
        Play.Run("tap");
        Chunk chunk = Chunks().Last();
        float chunkX = chunk.transform.position.x;

        Fly(6f);

        Assert.Equal(GameState.Game, Play.State);
        Assert.NotNull(Play.Copter);
        Assert.True(Play.Stats.Distance >= 30, "distance " + Play.Stats.Distance);
        Assert.Contains("distanceLabel: " + Play.Stats.Score, Play.Run("screen"));
        Assert.Contains("obstacles Obstacle_", Play.Run("world"));
        Assert.True(chunk.transform.position.x < chunkX - 20f);
    }

    [Fact]
    public void PickedCandyRaisesTheCoinsLabelAndStoredCoins()
    {
        Play.Boot("games_count=1");
        Play.Run("tap");

        Fly(15f, () => Play.Stats.Coins > 0);

        int coins = Play.Stats.Coins;
        Assert.True(coins > 0);
        Assert.Contains("coins = " + coins, Play.Run("prefs coins"));
        Assert.Contains("[RewardPanel(Clone)]\n  amountLabel: " + coins, Play.Run("screen").Replace("\r", ""));
    }

    [Fact]
    public void FallingToTheFloorOpensSaveMeWithPriceAndTokens()
    {
        Play.Boot("games_count=1", "revive_tokens=3");

        Die();

        Assert.Equal(GameState.Popup, Play.State);
        string screen = Play.Run("screen");
        Assert.Contains("[SaveMePanelPopup(Clone)]", screen);
        Assert.Contains("priceLabel: 1", screen);
        Assert.Contains("reviveTokenLabel: 3", screen);
        Assert.Equal(2, Play.Stats.GamesCount);
    }

    [Fact]
    public void ReviveWithTokensCountsDownTakesTheTokensAndFliesOnWithShield()
    {
        Play.Boot("games_count=1", "revive_tokens=3");
        Die();

        Assert.Contains("reviveCountDownlabel: ", Play.Run("click reviveButton", "wait 0.3", "screen"));
        Play.Run("wait 3");

        Assert.Equal(GameState.Pause, Play.State);
        Assert.True(SingletonMonoBehaviour<GameManager>.Instance.IsFromSaveMe);
        Assert.Contains("revive_tokens = 2", Play.Run("prefs revive_tokens"));
        Assert.True(Play.Stats.IsShieldActive);
        Play.Run("tap");
        Assert.Equal(GameState.Game, Play.State);
        Fly(1f);
        Assert.Equal(GameState.Game, Play.State);
        Assert.NotNull(Play.Copter);
    }

    [Fact]
    public void ReviveByVideoWhenTokensAreShort()
    {
        Play.Boot("games_count=1", "revive_tokens=0", "highscore=1000");
        Die();
        Play.Run("click closeButton", "wait 1", "click PlayButton", "wait 0.5");
        Die();

        string printed = Play.Run("click watchAndReviveButton", "wait 3.5");

        Assert.Contains("[ads]", printed);
        Assert.Equal(GameState.Pause, Play.State);
        Assert.Equal(0, Play.Stats.ReviveTokens);
    }

    [Fact]
    public void SkipOnANewBestShowsTheHighscorePopupThenTheResultThatSharesItsPicture()
    {
        Play.Boot("games_count=1");
        Die();
        int score = Play.Stats.Score;

        string screen = Play.Run("click closeButton", "wait 1", "screen");

        Assert.Contains("NEW HIGH SCORE!", screen);
        Assert.Contains("highScoreLabel: " + score, screen);
        Assert.Equal(score, Play.Stats.HighScore);
        Assert.Contains("ScoreLabel: HIGH SCORE: " + score, Play.Run("click closeButton", "wait 1", "screen"));
        Assert.Equal(GameState.Result, Play.State);

        Scene.Set(SingletonMonoBehaviour<UIManager>.Instance.GetMenu<ResultPanel>(), "newImageShare", new Texture2D(4, 4)); // other art than the stored picture
        Assert.Contains("[share]", Play.Run("click shareLink", "wait 1"));
        Assert.Equal(File.ReadAllBytes(ResultPanel.ScreenShotName()), File.ReadAllBytes(Path.Combine(Application.temporaryCachePath, "share", "share.png")));
    }

    [Fact]
    public void AnInterstitialByTheFallbackVideoAlsoWaitsSomeGamesForTheNext()
    {
        Play.Boot(Play.PastOnboarding.Concat(new[] { "games_count=5", "highscore=1000" }).ToArray());
        string output = "";
        for (int game = 0; game < 4 && !output.Contains("[ads]"); game++)
        {
            Play.Run("click NoAdsPopup(Clone)/closeButton", "wait 1", "click PlayButton", "wait 0.5", "net off");
            Die(); // Save Me loads no interstitial offline; back online the skip shows the mediation video instead
            output = Play.Run("net on", "click closeButton", "wait 1.5");
        }
        Assert.Contains("[ads] mediation", output);

        Play.Run("click NoAdsPopup(Clone)/closeButton", "wait 1", "click PlayButton", "wait 0.5");
        Die();
        Assert.DoesNotContain("[ads]", Play.Run("click closeButton", "wait 1.5"));
    }

    [Fact]
    public void PlayAgainAndBackToStart()
    {
        Play.Boot("games_count=1", "highscore=1000");
        Die();
        Play.Run("click closeButton", "wait 1");

        Play.Run("click PlayButton", "wait 0.5");
        Assert.Equal(GameState.Game, Play.State);
        Assert.Equal(0, OverlappingChunks());
        Die();
        Assert.Equal(3, Play.Stats.GamesCount);
        Play.Run("click closeButton", "wait 1");

        string screen = Play.Run("click StartPanelButton", "wait 0.5", "screen");
        Assert.Equal(GameState.TapToStart, Play.State);
        Assert.Contains("TAP TO FLY", screen);
        Play.Run("tap");
        Assert.Equal(GameState.Game, Play.State);
    }

    [Fact]
    public void PauseAndResumeFreezeTheLevel()
    {
        Play.Boot("games_count=1");
        Play.Run("tap");
        Fly(1f);

        Play.Run("pause", "resume");
        Assert.Equal(GameState.Pause, Play.State);
        Chunk chunk = Chunks().Last();
        float chunkX = chunk.transform.position.x;
        int distance = Play.Stats.Distance;
        Play.Run("wait 1");
        Assert.Equal(chunkX, chunk.transform.position.x);
        Assert.Equal(distance, Play.Stats.Distance);

        Play.Run("click unpauseBackground");
        Assert.Equal(GameState.Game, Play.State);
        Fly(0.5f);
        Assert.True(chunk.transform.position.x < chunkX);
        Assert.True(Play.Stats.Distance > distance);
    }

    [Fact]
    public void PauseAndResumeKeepTheRunsMultiplierAndCountTheGameTimeOnce()
    {
        Play.Boot("games_count=1", "active_multipliers=3");
        Play.Run("tap", "wait 0.3");
        Assert.Equal(2, Play.Stats.ActiveMultipliers);
        System.Threading.Thread.Sleep(500);
        TimeSpan played = Play.Stats.GameTime;

        Play.Run("pause", "resume", "click unpauseBackground");

        Assert.Equal(GameState.Game, Play.State);
        Assert.Equal(2, Play.Stats.ActiveMultipliers);
        Assert.InRange(Play.Stats.TotalGameTime, played, played + TimeSpan.FromSeconds(0.3));
    }

    [Fact]
    public void BackKeyOnEachScreenOfTheRun()
    {
        Play.Boot("games_count=1", "highscore=1000");
        Play.Run("tap");
        Play.Run("key escape");
        Assert.Equal(GameState.Pause, Play.State);
        Play.Run("key escape");
        Assert.Equal(GameState.Game, Play.State);

        Die();
        Play.Run("key escape", "wait 1");
        Assert.Equal(GameState.Result, Play.State);

        Play.Run("key escape", "wait 0.5");
        Assert.Equal(GameState.TapToStart, Play.State);
    }

    [Fact]
    public void HeadstartRunFromTheResultScreen()
    {
        Play.Boot("games_count=1", "headstarts=2", "highscore=1000");
        Die();
        Play.Run("click closeButton", "wait 1");

        Play.Run("click HeadstartButton");

        HeadstartManager headstart = SingletonMonoBehaviour<HeadstartManager>.Instance;
        Assert.Equal(GameState.Game, Play.State);
        Assert.True(headstart.IsActive);
        Assert.Contains("headstarts = 1", Play.Run("prefs headstarts"));
        Assert.Equal(headstart.HeadstartSpeed, SingletonMonoBehaviour<LevelManager>.Instance.SpeedMultiplier);
        for (int i = 0; i < 100 && headstart.IsActive; i++)
        {
            Play.Run("wait 0.1");
        }
        Assert.False(headstart.IsActive);
        Assert.NotNull(Play.Copter);
        Assert.True(Play.Stats.Distance >= headstart.HeadstartDuration);
        Assert.Equal(OnlineSettingsManager.Settings.NormalSpeed, SingletonMonoBehaviour<LevelManager>.Instance.SpeedMultiplier);
    }

    [Fact]
    public void TutorialHintOnTheFirstRun()
    {
        Play.Boot();
        Play.Run("tap", "wait 2");

        Assert.Contains("HOLD TO FLY!", Play.Run("screen"));
        Assert.Equal(GameState.Game, Play.State);
        Assert.NotNull(Play.Copter);
        Assert.True(SingletonMonoBehaviour<GameManager>.Instance.IsGamePaused);

        Play.Run("press", "wait 0.3");
        Assert.DoesNotContain("[TutorialPanel(Clone)]", Play.Run("screen"));
        Assert.False(SingletonMonoBehaviour<GameManager>.Instance.IsGamePaused);
        Fly(1f);
        Assert.Equal(GameState.Game, Play.State);
        Assert.True(Play.Stats.Score > 0);
    }

    #endregion Jobs

    #region Rules

    [Fact]
    public void ShieldSavesOnceTheNextTouchKillsAndTheRevivePriceDoubles()
    {
        Play.Boot("games_count=1", "revive_tokens=3");
        Die();
        Play.Run("click reviveButton", "wait 3.5", "tap");

        Play.Run("wait 2");
        Assert.Equal(GameState.Game, Play.State);
        Assert.NotNull(Play.Copter);
        Assert.False(Play.Stats.IsShieldActive);
        Assert.InRange(Play.Copter.transform.position.y, -5f, 5f); // pushed back between the floor and the ceiling

        Play.Run("wait 3");
        Assert.Equal(GameState.Popup, Play.State);
        string screen = Play.Run("screen");
        Assert.Contains("priceLabel: 2", screen);
        Assert.Contains("reviveTokenLabel: 2", screen);
        Assert.Equal(2, Play.Stats.GamesCount);
    }

    [Fact]
    public void ScoreLinesAndTreesPassAlongTheRun()
    {
        Play.Boot("games_count=1", "highscore=20");
        Play.Run("tap");

        Fly(10f, () => Host.FindAll<MultipleLine>().Count > 0);

        MultipleLine line = Host.FindAll<MultipleLine>().Single();
        Assert.Contains("20", line.GetComponentsInChildren<TMPro.TextMeshPro>().Select(label => label.text));
        Assert.NotEmpty(Host.FindAll<BackgroundTree>());
    }

    [Fact]
    public void EnvironmentSkinChangesAlongTheRunAndResetsOnTheStartScreen()
    {
        Play.Boot("games_count=1", "highscore=1000");
        EnvironmentSkinManager skins = SingletonMonoBehaviour<EnvironmentSkinManager>.Instance;
        Skin first = skins.GetCurrentSkin();
        Play.Run("tap");

        Fly(30f, () => skins.GetCurrentSkin() != first);
        Assert.NotEqual(first, skins.GetCurrentSkin());

        Die();
        Play.Run("click closeButton", "wait 1", "click StartPanelButton", "wait 0.5");
        Assert.Equal(first, skins.GetCurrentSkin());
    }

    [Fact]
    public void AnObstacleEndsTheRun()
    {
        Play.Boot("games_count=1");
        Play.Run("tap");

        Fly(15f, () => Play.Copter == null, intoObstacle: true);
        Play.Run("wait 1.5");

        Assert.Equal(GameState.Popup, Play.State);
        Assert.StartsWith("Obstacle", Play.Stats.DeathChunkBlock);
    }

    [Fact]
    public void TokensShortOfThePriceDoNotRevive()
    {
        Play.Boot("games_count=1", "revive_tokens=0");
        Die();

        Play.Run("click reviveButton", "wait 3.5");

        Assert.Equal(GameState.Popup, Play.State);
        Assert.Equal(0, Play.Stats.ReviveTokens);
    }

    [Fact]
    public void HighScoreChangesOnlyWhenBeaten()
    {
        Play.Boot("games_count=1", "highscore=1000");
        Die();
        int score = Play.Stats.Score;

        string screen = Play.Run("click closeButton", "wait 1", "screen");

        Assert.Equal(GameState.Result, Play.State);
        Assert.DoesNotContain("[HighscorePanelPopup(Clone)]", screen);
        Assert.Contains("ScoreLabel: SCORE: " + score, screen);
        Assert.Equal(1000, Play.Stats.HighScore);
    }

    [Fact]
    public void HeadstartNeedsAStoredHeadstart()
    {
        Play.Boot("games_count=1", "headstarts=0", "highscore=1000");
        Die();
        Play.Run("click closeButton", "wait 1");

        Play.Run("click HeadstartButton");

        Assert.Equal(GameState.Result, Play.State);
        Assert.False(SingletonMonoBehaviour<HeadstartManager>.Instance.IsActive);
    }

    [Fact]
    public void TheFirstFlowIsCompletedByTheStoredOnboardingState()
    {
        Play.Boot("games_count=1");
        Play.Run("tap");
        Assert.False(Play.Stats.IsFirstFlowCompleted);

        Play.Boot("games_count=1", "onboarding_save=1");
        Play.Run("tap");
        Assert.True(Play.Stats.IsFirstFlowCompleted);
    }

    [Fact]
    public void TheLevelNeverHoldsTwoChunksInOnePlace()
    {
        Play.Boot("games_count=1", "highscore=1000");
        Assert.Equal(0, OverlappingChunks());

        Die();
        Play.Run("click closeButton", "wait 1", "click StartPanelButton", "wait 0.5");
        Assert.Equal(0, OverlappingChunks());
    }

    [Fact]
    public void ShieldPickupActivatesTheShield()
    {
        StartWithOnboardingPickup(6);

        Fly(15f, () => Play.Stats.IsShieldActive, "ShieldPickup");

        Assert.True(Play.Stats.IsShieldActive);
    }

    [Fact]
    public void ChilliPickupSpeedsTheLevelUp()
    {
        StartWithOnboardingPickup(5);

        Fly(15f, () => Play.Stats.IsChilliActive, "ChilliBlock");

        Assert.True(Play.Stats.IsChilliActive);
        Assert.Equal(1.3f, SingletonMonoBehaviour<LevelManager>.Instance.SpeedMultiplier);
    }

    [Fact]
    public void EvilCheesePickupTakesEffect()
    {
        StartWithOnboardingPickup(4);

        Fly(15f, () => Play.Stats.IsCheeseActive, "EvilCheeseBlock");
        Fly(0.6f);

        Assert.True(Play.Stats.IsCheeseActive);
        Assert.Equal(1.15f, Play.Copter.GetComponentInChildren<SkinComponent>().transform.localScale.x, 2);
    }

    [Fact]
    public void FruitPickupAddsItsPoints()
    {
        StartWithOnboardingPickup(2);

        Fly(15f, () => Play.Stats.PointsPickupsSession > 0, "Score3Block");

        Assert.Equal(OnlineSettingsManager.Settings.BigPointPickup, Play.Stats.PointsPickupsSession);
    }

    [Fact]
    public void AChilliPickedUnderTheCheeseKeepsItsTintAndTheSpeedUpOutlastsBoth()
    {
        StartWithOnboardingPickup(4);
        // the speed-up from the first point on: 0.001 a second
        typeof(Character).GetField("scoreIncreasingPoint", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Play.Copter, 0);
        Fly(15f, () => Play.Stats.IsCheeseActive, "EvilCheeseBlock");
        Play.Run("prefs set onboarding_count 5");

        Fly(11f, () => Play.Stats.IsChilliActive, "ChilliBlock");
        Play.Run("prefs set onboarding_count 3");
        Fly(2.5f);
        Assert.True(Play.Stats.IsChilliActive);
        Assert.Equal((Color)new Color32(246, 69, 69, 255), Play.Copter.GetComponentInChildren<SkinnedMeshRenderer>().materials[0].GetColor("_VertexColor"));

        Fly(25f, () => !Play.Stats.IsChilliActive);
        Assert.False(Play.Stats.IsChilliActive);
        Assert.True(SingletonMonoBehaviour<LevelManager>.Instance.SpeedMultiplier > 1f);
    }

    [Fact]
    public void ASkinWhoseFlyUpEffectHasNoBoostStillGetsItsShield()
    {
        Play.Boot("games_count=1", "revive_tokens=3");
        GameObject skin = SingletonMonoBehaviour<LevelManager>.Instance.SkinSwitcher.GetSkinWithType(CharacterType.Helly);
        UnityEngine.Object.DestroyImmediate(skin.transform.Find("FX/FlyUp/Boost").gameObject);
        Die();

        string printed = Play.Run("click reviveButton", "wait 3.5", "tap");

        Assert.DoesNotContain("Exception", printed);
        Assert.True(Play.Stats.IsShieldActive);
        Assert.True(Play.Copter.GetComponentInChildren<SkinComponent>().ShieldEffect.activeSelf);
    }

    #endregion Rules

    #region Helpers

    private static Chunk[] Chunks()
    {
        return Host.FindAll<Chunk>().OrderBy(chunk => chunk.transform.position.x).ToArray();
    }

    /// <summary>Chunks that start before the chunk on their left ends.</summary>
    private static int OverlappingChunks()
    {
        Chunk[] chunks = Chunks();
        return chunks.Zip(chunks.Skip(1), (left, right) => right.StartPosition.x < left.EndPosition.x - 0.5f).Count(overlap => overlap);
    }

    /// <summary>
    /// Starts a run whose first pickup is the onboarding pickup of the given count (PickupChunkPrefabLink: the
    /// first of every three pickups while the onboarding mission is on).
    /// </summary>
    private static void StartWithOnboardingPickup(int onboardingCount)
    {
        Play.Boot("games_count=1", "onboarding_count=" + onboardingCount);
        Play.Run("tap");
    }

    /// <summary>Taps to start when on the start screen, lets go and waits for Save Me to show.</summary>
    private static void Die()
    {
        if (Play.State == GameState.TapToStart)
        {
            Play.Run("tap");
        }
        for (int i = 0; i < 50 && Play.State != GameState.Popup; i++)
        {
            Play.Run("release", "wait 0.1");
        }
        Play.Run("wait 0.5");
    }

    /// <summary>
    /// Flies with short press/release steps: away from the next obstacle, else to the next pickup of the given
    /// name (candy by default), else to the middle; or into the next obstacle.
    /// </summary>
    internal static void Fly(float seconds, Func<bool> until = null, string pickup = "CoinBlock", bool intoObstacle = false)
    {
        for (float time = 0f; time < seconds && (until == null || !until()); time += 0.05f)
        {
            Character copter = Play.Copter;
            if (copter == null || Play.State != GameState.Game)
            {
                break;
            }
            LevelComponent[] ahead = Host.FindAll<LevelComponent>()
                .Where(part => !(part is ChunkPrefabLink) && part.transform.position.x > -2f && part.transform.position.x < 7f)
                .OrderBy(part => part.transform.position.x).ToArray();
            LevelComponent obstacle = ahead.FirstOrDefault(part => part.ComponentType == LevelComponentType.obstacles);
            LevelComponent candy = ahead.FirstOrDefault(part => part.name == pickup && part.transform.position.x > -0.5f);
            float y = copter.transform.position.y;
            float target = candy != null ? candy.transform.position.y : 0f;
            if (obstacle != null)
            {
                // hanging from the ceiling (1..5), standing on the floor (-5..-1) or in the middle (-2..2)
                float obstacleY = obstacle.transform.position.y;
                target = intoObstacle ? obstacleY : obstacleY > 1f ? -1.5f : obstacleY < -1f ? 1.5f : y >= 0f ? 3.5f : -3.5f;
            }
            float predicted = y + copter.GetComponent<Rigidbody>().velocity.y * 0.15f;
            Play.Run(predicted < target ? "press" : "release", "wait 0.05");
        }
        Play.Run("release");
    }

    #endregion Helpers
}
