using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The roulette and the free gift of the result screen, and the reward and token rules under them
/// (RouletteManager's weights, ShopItem's tokens). "games_count=5" puts the player past the tutorial.
/// </summary>
public class RewardTests
{
    #region Jobs

    [Fact]
    public void Roulette_SpinTakesTheCandiesAddsTheShownRewardAndSpinsAgain()
    {
        Boot("coins=500", "double_tokens_cooldown=1");
        Result();

        Play.Run("click RouletteSpinButton", "wait 7");

        Assert.Equal(GameState.Roulette, Play.State);
        Assert.Equal(450, Play.Stats.Coins);
        string screen = Play.Run("screen");
        Assert.Contains("charAmountTokens: x1", screen);
        Assert.Contains("2 MORE TOKENS TO UNLOCK SMELLY CAT", screen);
        Assert.Equal(1, Cat.CharacterTokens);

        Play.Run("click spinAgainButton", "wait 7");
        Assert.Equal(400, Play.Stats.Coins);
        Assert.Equal(2, Cat.CharacterTokens);

        Play.Run("click okRewardButton", "wait 1");
        Assert.Equal(GameState.Result, Play.State);
        Assert.DoesNotContain("[RoulettePanelPopup", Play.Run("screen"));
    }

    [Fact]
    public void Roulette_TooFewCandiesOpenTheCoinShop()
    {
        Boot("coins=10");
        Result();

        Play.Run("click RouletteSpinButton", "wait 1");

        Assert.Equal(GameState.Shop, Play.State);
        Assert.Contains("[CoinShopPanel(Clone)]", Play.Run("screen"));
        Assert.Equal(10, Play.Stats.Coins);
    }

    [Fact]
    public void Roulette_FreeSpinByVideoWhenTheCandiesAreShort()
    {
        Boot("coins=10", "opened_chets=1");
        Result();
        Assert.Contains("CostRouletteLabel: FREE", Play.Run("screen"));

        string output = Play.Run("click RouletteSpinButton", "wait 8");

        Assert.Contains("[ads]", output);
        Assert.DoesNotContain("Exception", output);
        Assert.Equal(GameState.Roulette, Play.State);
        Assert.Equal(10, Play.Stats.Coins);
        Assert.Equal(1, Cat.CharacterTokens);
    }

    [Fact]
    public void Roulette_VideoDoublesTheTokens()
    {
        Boot("coins=500");
        Result();
        Play.Run("click RouletteSpinButton", "wait 7");

        Play.Run("click watchandSpinButton", "wait 1");

        Assert.Equal(2, Cat.CharacterTokens);
        string screen = Play.Run("screen");
        Assert.Contains("charAmountTokens: x2", screen);
        Assert.Contains("spinAgainButton", screen);
        Assert.True(Play.Stats.LastDoubleTokensVideoInterval.TotalSeconds > 0);
    }

    [Fact]
    public void Roulette_TokensCompletingACharacterUnlockItWithThePopup()
    {
        Boot("coins=500", "character_catacopter=2");
        Result();
        Play.Run("click RouletteSpinButton", "wait 7");

        Play.Run("click okNoSpinButton", "wait 1");

        Assert.True(Cat.Availible);
        Assert.Contains("[NewCharacterPopUp(Clone)]", Play.Run("screen"));
        Play.Run("click NewCharacterPopUp(Clone)/mainButton", "wait 1");
        Assert.Equal((int)CharacterType.Catacopter, Play.Stats.LastCharacterID);
        Assert.Equal(GameState.Result, Play.State);
    }

    [Fact]
    public void FreeGift_ExpiredTimerGivesTokensTheVideoDoublesThemAndTheTimerRestarts()
    {
        Boot("character_catacopter=3", LastFreeChest(DateTime.Now.AddHours(-4))); // no gift that unlocks at once
        Result();
        int tokens = LockedTokens();

        Play.Run("click FreeGiftButton", "wait 3");
        Assert.Contains("YOU GOT 3 CHARACTER TOKEN!", Play.Run("screen"));
        Assert.Equal(tokens + 3, LockedTokens());

        Play.Run("click VideoButton", "wait 1");
        Assert.Equal(tokens + 6, LockedTokens());

        string output = Play.Run("click AcceptButton", "wait 1");
        Assert.Contains("[notification]", output);
        Assert.True((DateTime.Now - Proposals.LastFreeChestTimerStart).TotalMinutes < 1);
        Assert.True(Proposals.FreeChestTimer.TimerInSeconds > 10700);
        Assert.Contains("FreeGiftTimerButton", Play.Run("screen"));
    }

    [Fact]
    public void FreeGift_VideoTappedOfflineLeavesTheNextVideoDoublingOnce()
    {
        Boot(LastFreeChest(DateTime.Now.AddHours(-4)), "character_catacopter=3"); // no gift that unlocks at once
        Result();
        int tokens = LockedTokens();

        Play.Run("click FreeGiftButton", "wait 3", "net off", "click VideoButton", "wait 1", "net on", "click VideoButton", "wait 1");

        Assert.Equal(tokens + 6, LockedTokens());
    }

    [Fact]
    public void FreeGift_OfflineUsesTheDeviceClock()
    {
        Boot(LastFreeChest(DateTime.Now.AddHours(-4)));
        Play.Run("net off");
        Result();
        int tokens = LockedTokens();

        Play.Run("click FreeGiftButton", "wait 3", "click AcceptButton", "wait 1");

        Assert.Equal(tokens + 3, LockedTokens());
        Assert.True((DateTime.Now - Proposals.LastFreeChestTimerStart).TotalMinutes < 1);
        Assert.Contains("FreeGiftTimerButton", Play.Run("screen"));
    }

    #endregion

    #region Rules

    [Fact]
    public void FreeGift_RunningTimerShowsTheTimeLeftInsteadOfTheGift()
    {
        Boot(LastFreeChest(DateTime.Now.AddHours(-1)));
        Result();

        string screen = Play.Run("screen");

        Assert.Contains("FreeGiftTimerLabel: 01:59:", screen);
        Assert.DoesNotContain("FreeGiftButton", screen);
    }

    [Fact]
    public void Roulette_SmellyCatGetsEveryTokenWhileLocked()
    {
        Boot();
        RouletteManager roulette = SingletonMonoBehaviour<RouletteManager>.Instance;

        for (int i = 0; i < 50; i++)
        {
            RouletteRewardInfo reward = roulette.GenerateReward();
            Assert.Equal(RouletteRewardType.CharacterToken, reward.type);
            Assert.Equal(CharacterType.Catacopter, reward.character.CharacterType);
        }
    }

    [Fact]
    public void Roulette_RewardsFollowTheWeightsOfTheSettings()
    {
        Boot("character_catacopter=3");
        RouletteManager roulette = SingletonMonoBehaviour<RouletteManager>.Instance;

        // firstRouletteWeights 91, 78, 78: a draw in 1..247 picks tokens up to 91, revives up to 169, headstarts above
        List<RouletteRewardInfo> rewards = Enumerable.Range(0, 2460).Select(i => roulette.GenerateReward()).ToList();

        Assert.InRange(rewards.Count(r => r.type == RouletteRewardType.CharacterToken), 790, 1030);
        Assert.InRange(rewards.Count(r => r.type == RouletteRewardType.ReviveToken), 660, 900);
        Assert.InRange(rewards.Count(r => r.type == RouletteRewardType.Headstart), 650, 890);
        Assert.All(rewards, r => Assert.Equal(1, r.quantity));
        Assert.All(rewards.Where(r => r.type == RouletteRewardType.CharacterToken), r => Assert.False(r.character.Availible));
    }

    [Fact]
    public void Roulette_CharacterWithTheFewestTokensLeftIsChosenMostOften()
    {
        Boot("character_catacopter=3", "character_robot=99");
        RouletteManager roulette = SingletonMonoBehaviour<RouletteManager>.Instance;

        List<CharacterType> won = Enumerable.Range(0, 1500).Select(i => roulette.GenerateReward())
            .Where(r => r.type == RouletteRewardType.CharacterToken).Select(r => r.character.CharacterType).ToList();

        // weights: all locked tokens left / the character's tokens left, so Robot (1 left of 1866) weighs about 76 %
        double robot = won.Count(t => t == CharacterType.Robot) / (double)won.Count;
        Assert.InRange(robot, 0.6, 0.9);
    }

    [Fact]
    public void Roulette_WithEveryCharacterUnlockedGivesHeadstartsOrRevivesByTheCandiesBeforeTheSpin()
    {
        Boot();
        foreach (ShopItemCharacter character in SingletonMonoBehaviour<ShopManager>.Instance.AvailableCharacters)
        {
            character.OpenCharacter();
        }
        RouletteManager roulette = SingletonMonoBehaviour<RouletteManager>.Instance;

        Play.Stats.CostbeforeRemove = 1000;
        List<RouletteRewardInfo> rich = Enumerable.Range(0, 30).Select(i => roulette.GenerateReward()).ToList();
        Play.Stats.CostbeforeRemove = 50;
        List<RouletteRewardInfo> poor = Enumerable.Range(0, 30).Select(i => roulette.GenerateReward()).ToList();

        Assert.All(rich.Concat(poor), r => Assert.NotEqual(RouletteRewardType.CharacterToken, r.type));
        Assert.Contains(rich.Concat(poor), r => r.type == RouletteRewardType.Headstart); // the last of weights 1 and 2
        Assert.All(rich, r => Assert.InRange(r.quantity, 42, 58));
        Assert.All(poor, r => Assert.InRange(r.quantity, 1, 2));
    }

    [Fact]
    public void Roulette_HeadstartAndReviveRewardsAddToTheStoredCounts()
    {
        Boot();
        RouletteManager roulette = SingletonMonoBehaviour<RouletteManager>.Instance;
        int headstarts = Play.Stats.Headstarts;
        int revives = Play.Stats.ReviveTokens;

        roulette.OpenReward(new RouletteRewardInfo(0, 2, RouletteRewardType.Headstart));
        roulette.OpenReward(new RouletteRewardInfo(0, 3, RouletteRewardType.ReviveToken));
        Play.Run("wait 0.5");

        Assert.Equal(headstarts + 2, Play.Stats.Headstarts);
        Assert.Equal(revives + 3, Play.Stats.ReviveTokens);
        Assert.Equal("ReviveToken x3", Play.Stats.LastReward);
    }

    [Fact]
    public void Tokens_StopAtTheCostAndUnlockTheCharacter()
    {
        Boot();
        ShopManager shop = SingletonMonoBehaviour<ShopManager>.Instance;
        ShopItemCharacter cheesy = shop.GetCharacter(CharacterType.Cheesy);

        cheesy.AddTokens(15);
        Assert.Equal(15, cheesy.CharacterTokens);
        Assert.False(cheesy.Availible);
        Assert.Contains(cheesy, shop.CharacterLocked);

        cheesy.AddTokens(10);
        Assert.Equal(20, cheesy.CharacterTokens);
        Assert.True(cheesy.Bought);
        Assert.Contains(cheesy, shop.UnlockedCharacters);
        Assert.DoesNotContain(cheesy, shop.NoBoughtCharacters);
    }

    [Fact]
    public void Tokens_LeftOverTurnIntoCandies()
    {
        Boot("tokens_left=4", "coins=0");

        int candies = SingletonMonoBehaviour<RouletteManager>.Instance.TokenToCandy();

        Assert.Equal(20, candies);
        Assert.Equal(20, Play.Stats.Coins);
        Assert.Equal(0, Play.Stats.TokensLeft);
    }

    #endregion

    #region Helpers

    private static ShopItemCharacter Cat
    {
        get { return SingletonMonoBehaviour<ShopManager>.Instance.GetCharacter(CharacterType.Catacopter); }
    }

    private static ProposalManager Proposals
    {
        get { return SingletonMonoBehaviour<ProposalManager>.Instance; }
    }

    /// <summary>A new install past the tutorial with the given prefs (a new process: online, no store connection yet).</summary>
    internal static void Boot(params string[] prefs)
    {
        Play.Boot(new[] { "games_count=5", "roulette_activation=1", "is_free_gift_activation=1" }.Concat(prefs).ToArray());
    }

    /// <summary>The result screen of a finished game, without the try-for-free offer's random turn.</summary>
    internal static void Result(float tryForFreeProbability = 0f)
    {
        Scene.Set(Proposals, "tryCharacterProbability", tryForFreeProbability);
        SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState = GameState.Result;
        Play.Run("wait 1");
    }

    private static string LastFreeChest(DateTime start)
    {
        return "last_free_chest_timer_start=\"" + start.ToBinary() + "\"";
    }

    private static int LockedTokens()
    {
        return SingletonMonoBehaviour<ShopManager>.Instance.AvailableCharacters.Where(c => !c.DefaultCharacter).Sum(c => c.CharacterTokens);
    }

    #endregion
}
