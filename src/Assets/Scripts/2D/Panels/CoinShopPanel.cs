/*
 * Runs the coin store screen. Initialize binds the back button, the rewarded-ad button and three
 * coin-pack buttons once, and each Init hides the wait screen, enables the ad button only when its
 * cooldown has run out, slides the rows in, and fills coin amounts and localized prices indexed by
 * ProductPack. Purchases go to ShopManager after a reachability check. A rewarded video is shown
 * through MediationWrapper or IronSource, with reward handlers subscribed for that one attempt. A
 * granted reward sets the popup state, logs an analytics event, credits coins through
 * StatisticsManager and disables the ad button.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.Purchasing;
using System;
using TMPro;
using AdColony;

public class CoinShopPanel : PanelBase
{
    [SerializeField] private Button back;
    [SerializeField] private Button adToCoins;
    [SerializeField] private Button fewCoins;
    [SerializeField] private Button coinsBucket;
    [SerializeField] private Button coinsBox;
    [SerializeField] private Button noAdsBox;
    [SerializeField] public RectTransform freeCoins;
    [SerializeField] public RectTransform top;
    [SerializeField] public RectTransform middle;
    [SerializeField] public RectTransform bottom;
    [SerializeField] public RectTransform backButton;
    [SerializeField] public RectTransform noAds;
    [SerializeField] private TextMeshProUGUI coinNeededLabel;
    [SerializeField] private TextMeshProUGUI[] CoinShopLabels;
    [SerializeField] private TextMeshProUGUI[] PriceLabels;
    [SerializeField] private TextMeshProUGUI noAdsPriceLabel;
    [SerializeField] private TextMeshProUGUI noAdsLabel;
    [SerializeField] private RectTransform coinLabel;
    [SerializeField] private GameObject coinNeededtransform;
    [SerializeField] private VerticalLayoutGroup verticalLayoutGroup;
    [SerializeField] private ContentSizeFitter contentSizeFitter;
    /// <summary>
    /// Overlay shown during a purchase when the social user is authenticated; Init hides it.
    /// </summary>
    public GameObject waitScreen;

    ProductCatalog catalog;

    public override void Initialize(Transform active, Transform inactive)
    {
        base.Initialize(active, inactive);

        back.onClick.AddListener(Back_OnClick);
        adToCoins.onClick.AddListener(AdCoins_OnClick);
        fewCoins.onClick.AddListener(() => CoinButton_OnClick(ShopManager.ProductPack.FewCoins));
        coinsBucket.onClick.AddListener(() => CoinButton_OnClick(ShopManager.ProductPack.CoinsBucket));
        coinsBox.onClick.AddListener(() => CoinButton_OnClick(ShopManager.ProductPack.CoinsBox));
    }

    public override void Init()
    {
        base.Init();
        waitScreen.SetActive(false);
        // Interactable only when the remaining cooldown is zero or negative; with 30 s left the
        // button stays disabled.
        adToCoins.interactable = StatisticsManager.Instance.AdToCoinsVideoInterval.TotalSeconds <= 0;
        AnimateBars();
        CoinsLeftToSpin();
        CoinsAmountText();
        CoinPriceDisplay();
    }

    /// <summary>
    /// While ads haven't been removed, the no-ads button gets one fresh listener on each enable.
    /// Once NoAds is set, its parent object is destroyed, which removes the offer from the screen.
    /// </summary>
    private void OnEnable()
    {
        if (!StatisticsManager.Instance.NoAds)
        {
            noAdsBox.onClick.RemoveAllListeners();
            noAdsBox.onClick.AddListener(() => NoAdsButton_OnClick());
        }
        else if (noAdsBox != null)
            Destroy(noAdsBox.transform.parent.gameObject);
    }
    /// <summary>
    /// Each row is snapped 1000 units to the right with a zero-length tween and then eased back to
    /// x = 0 over 0.5 s. Delays step by 0.1 s, so the rows arrive one after another, and the back
    /// button slides in from x = -200. noAds is animated only when it is assigned and not
    /// destroyed.
    /// </summary>
    public void AnimateBars()
    {
        freeCoins.DOAnchorPosX(1000f, 0);
        freeCoins.DOAnchorPosX(0f, 0.5f).SetDelay(0.00f).SetEase(Ease.OutSine);
        top.DOAnchorPosX(1000f, 0);
        top.DOAnchorPosX(0f, 0.5f).SetDelay(0.1f).SetEase(Ease.OutSine);
        middle.DOAnchorPosX(1000f, 0);
        middle.DOAnchorPosX(0f, 0.5f).SetDelay(0.2f).SetEase(Ease.OutSine);
        bottom.DOAnchorPosX(1000f, 0);
        bottom.DOAnchorPosX(0f, 0.5f).SetDelay(0.3f).SetEase(Ease.OutSine);
        if (noAds != null)
        {
            noAds.DOAnchorPosX(1000f, 0);
            noAds.DOAnchorPosX(0f, 0.5f).SetDelay(0.4f).SetEase(Ease.OutSine);
        }
        backButton.DOAnchorPosX(-200f, 0);
        backButton.DOAnchorPosX(0f, 0.5f).SetDelay(0.0f).SetEase(Ease.OutSine);
    }

    private void Update()
    {
        // Escape acts as the back button only while the game state is Shop.
        if (Input.GetKeyDown(KeyCode.Escape) && GameManager.Instance.CurrentGameState == GameState.Shop)
        {
            Back_OnClick();
        }
    }

    /// <summary>
    /// With no network, a localized no-internet popup is shown and nothing is bought. Otherwise the
    /// pack is requested from ShopManager, and the wait screen appears only if the social user is
    /// authenticated.
    /// </summary>
    private void CoinButton_OnClick(ShopManager.ProductPack pack)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            SingletonMonoBehaviour<UIManager>.Instance.OpenModal<GenericPanelPopup>().SetGenericPopup("ui.popup.nointernet.header", "ui.popup.nointernet.body", "ui.popup.nointernet.button");
        }
        else
        {
            SingletonMonoBehaviour<ShopManager>.Instance.BuyProduct(pack);
            waitScreen.SetActive(true && Social.Active.localUser.authenticated);
            CoinsLeftToSpin();
        }
    }

    /// <summary>
    /// Same flow as CoinButton_OnClick, but for the remove-ads product.
    /// </summary>
    private void NoAdsButton_OnClick()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            SingletonMonoBehaviour<UIManager>.Instance.OpenModal<GenericPanelPopup>().SetGenericPopup("ui.popup.nointernet.header", "ui.popup.nointernet.body", "ui.popup.nointernet.button");
        }
        else
        {
            SingletonMonoBehaviour<ShopManager>.Instance.BuyProductNoAds();
            waitScreen.SetActive(true && Social.Active.localUser.authenticated);
            CoinsLeftToSpin();
        }
    }

    /// <summary>
    /// Closes the settings modal, resets the popup flag to 0 and switches the game state to Result.
    /// </summary>
    private void Back_OnClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.CloseModal<SettingsPanel>();
        StatisticsManager.Instance.IsPopUpActive = 0;
        SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState = GameState.Result;
    }

    /// <summary>
    /// Label i shows the price of ProductPack value i, so PriceLabels must follow the enum order;
    /// for example, label 0 shows the price of (ProductPack)0.
    /// </summary>
    private void CoinPriceDisplay()
    {
        for (var i = 0; i < PriceLabels.Length; ++i)
        {
            string price = ShopManager.Instance.GetLocalizedPrice((ShopManager.ProductPack)i);
            PriceLabels[i].text = price;
        }

        noAdsPriceLabel.text = ShopManager.Instance.GetLocalizedPrice("removeads");
    }

    /// <summary>
    /// Same index mapping as CoinPriceDisplay: each pack's coin reward is inserted into the
    /// localized amount format.
    /// </summary>
    private void CoinsAmountText()
    {
        for (var i = 0; i < CoinShopLabels.Length; ++i)
        {
            Int32 coins = ShopManager.Instance.GetCoinReward((ShopManager.ProductPack)i);
            string displayText = coins.ToString();
            string localizedText = LocalisationManager.Instance.GetTextByKey("ui.screen.shop.coins.amount");
            CoinShopLabels[i].text = string.Format(localizedText, displayText);
        }

        noAdsLabel.text = LocalisationManager.Instance.GetTextByKey("ui.screen.shop.coins.noadspurchase");
    }

    private void CoinsLeftToSpin()
    {
        var currentCoins = StatisticsManager.Instance.Coins;
        if (currentCoins < StatisticsManager.Instance.RouletteCost && StatisticsManager.Instance.IsOpenedCoinsNeeded)
        {
            string coinsLeft = (StatisticsManager.Instance.RouletteCost - currentCoins).ToString();
            string localizedString = LocalisationManager.Instance.GetTextByKey("ui.screen.shop.coinsneededtext");
        }
        else
        {

        }

    }

    /// <summary>
    /// AdColony reward callback: credits coins only on success, but in every case it resumes the
    /// music and removes both reward handlers, ending this attempt's subscription.
    /// </summary>
    private void OnAdCoinsVideoEndedHandler(string zoneId, bool success, string name, int amount)
    {
        if (success)
        {
            OnAdToCoin();
        }
        SingletonMonoBehaviour<SoundManager>.Instance.UnpauseMusic();
        Ads.OnRewardGranted -= OnAdCoinsVideoEndedHandler;
        IronSourceEvents.onRewardedVideoAdRewardedEvent -= IronSourcehandler;
    }

    private void AdCoins_OnClick()
    {
        // Handlers are removed before being added, so repeated taps leave a single subscription of
        // each.
        Ads.OnRewardGranted -= OnAdCoinsVideoEndedHandler;
        IronSourceEvents.onRewardedVideoAdRewardedEvent -= IronSourcehandler;
        Ads.OnRewardGranted += OnAdCoinsVideoEndedHandler;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += IronSourcehandler;
        
        // If the device is offline, or neither MediationWrapper nor IronSource has a video ready,
        // a popup explains why and the handlers are removed again. Otherwise the first available
        // provider shows its video.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            SingletonMonoBehaviour<UIManager>.Instance.OpenModal<GenericPanelPopup>().SetGenericPopup("ui.popup.nointernet.header", "ui.popup.nointernet.body", "ui.popup.nointernet.button");
            AdColony.Ads.OnRewardGranted -= OnAdCoinsVideoEndedHandler;
            IronSourceEvents.onRewardedVideoAdRewardedEvent -= IronSourcehandler;
        }
        else if (MediationWrapper.IsVideoAvailable())
        {
            MediationWrapper.ShowVideo();
        }
        else if(IronSource.Agent.isRewardedVideoAvailable())
        {
            IronSource.Agent.showRewardedVideo();
        }
        else
        {
            SingletonMonoBehaviour<UIManager>.Instance.OpenModal<GenericPanelPopup>().SetGenericPopup("ui.popup.noads.header", "ui.popup.noads.body", "ui.popup.noads.button");
            AdColony.Ads.OnRewardGranted -= OnAdCoinsVideoEndedHandler;
            IronSourceEvents.onRewardedVideoAdRewardedEvent -= IronSourcehandler;
        }
    }

    /// <summary>
    /// IronSource reward callback: always credits the reward, then removes both handlers.
    /// </summary>
    private void IronSourcehandler(IronSourcePlacement ssp)
    {
        OnAdToCoin();
        Ads.OnRewardGranted -= OnAdCoinsVideoEndedHandler;
        IronSourceEvents.onRewardedVideoAdRewardedEvent -= IronSourcehandler;
    }

    /// <summary>
    /// Sets IsPopUpActive to 2, logs the event and applies the reward. The button stays disabled
    /// until the next Init checks the cooldown again.
    /// </summary>
    private void OnAdToCoin()
    {
        StatisticsManager.Instance.IsPopUpActive = 2;
        AnalyticsManager.Instance.LogFlowEvent("UI_Screen_AdToCoins");
        StatisticsManager.Instance.RewardAdToCoin();
        adToCoins.interactable = false;
    }

    private System.Collections.IEnumerator WaitForPurchase()
    {
        yield return new WaitForSeconds(3);
        waitScreen.SetActive(false);
    }
}
