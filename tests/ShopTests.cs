using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// The coin shop (packs and no-ads through the billing stand-in, candies for a video), the character panel
/// and the result screen's try-for-free / buy-the-tried-character offers. Boots as RewardTests does.
/// </summary>
public class ShopTests
{
    #region Jobs

    [Fact]
    public void CoinShop_ShowsTheCatalogPricesAndBackReturnsToTheResult()
    {
        RewardTests.Boot();
        RewardTests.Result();

        Play.Run("click coinButton", "wait 1");

        Assert.Equal(GameState.Shop, Play.State);
        string screen = Play.Run("screen");
        Assert.Contains("fewCoinsAmount: 1000 CANDIES", screen);
        Assert.Contains("fewCoinsPrice: $0.99", screen);
        Assert.Contains("coinsBoxPrice: $4.99", screen);
        Assert.Contains("noAdsPriceLabel: $2.99", screen);
        Play.Run("click back", "wait 1");
        Assert.Equal(GameState.Result, Play.State);
    }

    [Fact]
    public void CoinShop_BackThenLetsTheResultsBackKeyGoToTheStartScreen()
    {
        RewardTests.Boot("coins=10");
        RewardTests.Result();

        Play.Run("click RouletteSpinButton", "wait 1", "click adToCoins", "wait 1", "key escape", "wait 1");
        Assert.Equal(GameState.Result, Play.State);

        Play.Run("key escape", "wait 1");
        Assert.Equal(GameState.TapToStart, Play.State);
    }

    [Fact]
    public void CoinShop_NoAdsPurchaseIsDeclined()
    {
        RewardTests.Boot("coins=70");
        RewardTests.Result();

        string output = Play.Run("click coinButton", "wait 1", "click noAdsBox", "wait 1");

        Assert.Contains("[billing] purchase removeads ($2.99): payment declined", output);
        Assert.False(Play.Stats.NoAds);
        Assert.Equal(70, Play.Stats.Coins);
    }

    [Fact]
    public void CoinShop_VideoGivesCandiesOnceThenWaitsForTheCooldown()
    {
        RewardTests.Boot("coins=0");
        RewardTests.Result();
        Play.Run("click coinButton", "wait 1");

        Assert.Contains("[ads]", Play.Run("click adToCoins", "wait 1"));

        Assert.Equal(20, Play.Stats.Coins);
        Assert.Contains("adToCoins is not interactable", Play.Run("click adToCoins"));
        Assert.Contains("adToCoins (off)", Play.Run("click back", "wait 1", "click coinButton", "wait 1", "screen"));
        Assert.Equal(20, Play.Stats.Coins);

        Play.Stats.NextAdToCoinsVideo = DateTime.Now.AddSeconds(-1);
        string screen = Play.Run("click back", "wait 1", "click coinButton", "wait 1", "screen");
        Assert.DoesNotContain("adToCoins (off)", screen);
        Assert.Contains("adToCoins", screen);
    }

    [Fact]
    public void CoinShop_VideoTappedOfflineLeavesTheNextVideoPayingOnce()
    {
        RewardTests.Boot("coins=0");
        RewardTests.Result();

        Play.Run("click coinButton", "wait 1", "net off", "click adToCoins", "wait 1", "net on", "click adToCoins", "wait 1");

        Assert.Equal(20, Play.Stats.Coins);
    }

    [Fact]
    public void Characters_BrowseByDragAndTheSelectedOneFliesTheNextRuns()
    {
        RewardTests.Boot("character_catacopter=3");

        Play.Run("click ShopButton", "wait 1");
        Assert.Equal(GameState.Characters, Play.State);
        string screen = Play.Run("drag scrollView -300", "wait 1", "screen");
        Assert.Contains("CharacterName: SMELLY CAT", screen);

        Play.Run("click Select", "wait 1");

        Assert.Equal(GameState.TapToStart, Play.State);
        Assert.Equal((int)CharacterType.Catacopter, Play.Stats.LastCharacterID);
        Play.Run("tap", "wait 0.5");
        Assert.Equal(CharacterType.Catacopter, Play.Copter.Type);
        SingletonMonoBehaviour<GameManager>.Instance.RestartGame();
        Assert.Equal(CharacterType.Catacopter, Play.Copter.Type);
    }

    [Fact]
    public void Characters_ALockedOneShowsItsTokensAndCannotBeSelected()
    {
        RewardTests.Boot("character_turtle=4");

        string screen = Play.Run("click ShopButton", "wait 1", "drag scrollView -600", "wait 1", "screen");

        Assert.Contains("TokenLabel: 4/10", screen);
        Assert.Contains("LockedDescription: 6 MORE TOKENS TO UNLOCK", screen);
        Assert.Contains("no active button Select", Play.Run("click Select"));
        Assert.Equal(GameState.Characters, Play.State);
    }

    [Fact]
    public void Characters_ShareWritesThePictureAndBackReturnsToTheStartScreen()
    {
        RewardTests.Boot();

        string output = Play.Run("click ShopButton", "wait 1", "click shareButton", "wait 3");

        Assert.Contains("[share]", output);
        Play.Run("click Back", "wait 1");
        Assert.Equal(GameState.TapToStart, Play.State);
    }

    [Fact]
    public void NewCharacterUnlockedPopUp_MainButtonTakesItsCharacterModelAway()
    {
        Play.Boot("onboarding_expired=1");
        SingletonMonoBehaviour<ShopManager>.Instance.AvailableCharacters[3].isNewCharacter = true;
        Play.Stats.AvailableCharacterAmount = 1;
        SingletonMonoBehaviour<ShopManager>.Instance.CheckAvailableDiferences();
        Play.Run("click SettingsButton", "wait 1", "click Back", "wait 1");
        NewCharacterUnlockedPopUp popup = SingletonMonoBehaviour<UIManager>.Instance.GetModal<NewCharacterUnlockedPopUp>();
        GameObject model = ((Component)typeof(NewCharacterUnlockedPopUp).GetField("item", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(popup)).gameObject;

        Play.Run("click NewCharacterUnlockedPopUp(Clone)/mainButton", "wait 1");

        Assert.False(popup.IsActive);
        Assert.True(model == null, "the character model stays in the scene");
    }

    [Fact]
    public void TryForFree_VideoLetsTheNextRunsFlyTheCharacterThenBuyingIsDeclined()
    {
        RewardTests.Boot();
        RewardTests.Result(100f);
        ShopItemCharacter tried = SingletonMonoBehaviour<ProposalManager>.Instance.TryCharacter;
        Assert.Contains("TryForFreeButton", Play.Run("screen"));

        Assert.Contains("[analytics] video.freetry", Play.Run("click TryForFreeButton", "wait 1"));

        Assert.Equal(GameState.TapToStart, Play.State);
        Assert.Equal(tried.CharacterType, Play.Copter.Type);
        RewardTests.Result();
        Play.Run("click PlayButton", "wait 0.5");
        Assert.Equal(GameState.Game, Play.State);
        Assert.Equal(tried.CharacterType, Play.Copter.Type);

        SingletonMonoBehaviour<GameManager>.Instance.RestartGame();
        RewardTests.Result();
        string screen = Play.Run("screen");
        Assert.Contains("BuyTriedCharacterButton", screen);
        Assert.Contains("characterPricelabel: $1.99", screen);
        Assert.Contains("payment declined", Play.Run("click BuyTriedCharacterButton", "wait 1"));
        Assert.False(tried.Availible);
    }

    #endregion

    #region Rules

    [Fact]
    public void CoinShop_PackButtonTakesShopManagersLocalPathWithoutTheBilling()
    {
        // ShopManager.BuyProduct (kept as written) adds the pack's candies itself; only BuyProductID asks the billing
        RewardTests.Boot("coins=0");
        RewardTests.Result();

        string output = Play.Run("click coinButton", "wait 1", "click fewCoins", "wait 1");

        Assert.DoesNotContain("[billing] purchase", output);
        Assert.Equal(1000, Play.Stats.Coins);
    }

    [Fact]
    public void Billing_DeclinesACoinPackAndTheCandiesStay()
    {
        RewardTests.Boot("coins=70");

        string output = CaptureBuy("coins_pack1");

        Assert.Contains("[billing] purchase coins_pack1 ($0.99): payment declined", output);
        Assert.Equal(70, Play.Stats.Coins);
    }

    [Fact]
    public void Billing_CompletedNoAdsPurchaseRemovesTheAds()
    {
        RewardTests.Boot();
        RewardTests.Result();
        Play.Run("click coinButton", "wait 1", "click noAdsBox", "wait 1");

        StoreController.Current.CompletePurchase("removeads");

        Assert.True(Play.Stats.NoAds);
        Assert.Equal(GameState.Shop, Play.State);
        Assert.DoesNotContain("noAdsBox", Play.Run("click back", "wait 1", "click coinButton", "wait 1", "screen"));
    }

    [Fact]
    public void Billing_CompletedTriedCharacterPurchaseUnlocksIt()
    {
        RewardTests.Boot();
        RewardTests.Result(100f);
        ShopItemCharacter tried = SingletonMonoBehaviour<ProposalManager>.Instance.TryCharacter;
        Play.Run("click TryForFreeButton", "wait 1");
        RewardTests.Result();
        Play.Run("click BuyTriedCharacterButton", "wait 1");

        StoreController.Current.CompletePurchase(tried.ProductID);
        Play.Run("wait 1");

        Assert.True(tried.Availible);
        Assert.False(Play.Stats.IsTryingCharacter);
        Assert.Equal((int)tried.CharacterType, Play.Stats.LastCharacterID);
    }

    [Fact]
    public void TryForFree_TheThirdResultIsTheLastChance()
    {
        RewardTests.Boot();
        RewardTests.Result(100f);
        Play.Run("click TryForFreeButton", "wait 1");

        for (int i = 0; i < 3; i++)
        {
            Assert.True(Play.Stats.IsTryingCharacter);
            RewardTests.Result();
            Play.Run("click StartPanelButton", "wait 1");
        }

        Assert.False(Play.Stats.IsTryingCharacter);
    }

    #endregion

    #region Helpers

    private static string CaptureBuy(string productId)
    {
        return Play.Capture(() =>
        {
            SingletonMonoBehaviour<ShopManager>.Instance.BuyProductID(productId);
            Program.Run("wait 1");
        });
    }

    #endregion
}
