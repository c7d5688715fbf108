using System;
using DG.Tweening;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
#if UNITY_ANDROID
using Facebook.Unity;
#endif

public class SaveMePanelPopup : PanelPopup
{
    #region Fields
    [SerializeField] private TextMeshProUGUI priceLabel;
    [SerializeField] private TextMeshProUGUI reviveTokenLabel;
    [SerializeField] private TextMeshProUGUI reviveCountDownlabel;
    [SerializeField] private Transform reviveTokensTransform;
    [SerializeField] private Transform reviveButtonTransform;
    [SerializeField] private Transform characterParent;
    [SerializeField] private Button reviveButton;
    [SerializeField] private Button closeButton;
    [SerializeField] private Button watchAndReviveButton;
    ShopItemCharacter shopItemCharacter;
    [SerializeField] private ParticleSystem explosions_FX;

    [Header("Timer")]
    [SerializeField] Image timerImage;
    [SerializeField] int timerTimeout;
    [SerializeField] GameObject clock;

    [SerializeField] int revivetimerOut;

    [SerializeField]
    private GameObject popUpPanel;
    [SerializeField]
    private GameObject countDownCanvas;
    private int savePrice;
    private float timePassed;
    private float revivedtimePassed;
    private bool isTimerEnable = false;
    private bool reviveTimerEnable = false;
    private bool isFreeLife;

    GameManager gameManager;
    LeaderBoardPanel lbpanel;
    List<FacebookUser> rivals;

    public int CurrentCoins;
    int randomRun;
    int randomInterstitial;
    private bool interstitialShown;

    private static string YES_PAY_KEY = "ui.popup.proposal.money.button.label";
    #endregion

    #region Methods
    public static event Action UnpauseOnScreenTapped;

    void Start()
    {
        gameManager = GameManager.InstanceIfExist;
        lbpanel = UIManager.Instance.GetModal<LeaderBoardPanel>();
        randomRun = RandomRun();
        randomInterstitial = RandomInterstitial();
        LoadInterstitial();
    }

    protected void OnEnable()
    {
        countDownCanvas.SetActive(false);
        PlayerPrefs.Save();
        savePrice = (int)Mathf.Pow(2, StatisticsManager.Instance.RevivesUsed);

        EnableVideo();

        if (LocalisationManager.InstanceIfExist != null)
        {
            priceLabel.text = savePrice.ToString();

            if (StatisticsManager.Instance.ReviveTokens < 0)
            {
                int tokensShown = 0;
                reviveTokenLabel.text = tokensShown.ToString();
            }
            else
            {
                reviveTokenLabel.text = StatisticsManager.Instance.ReviveTokens.ToString();
            }
        }
    }

    protected void Update()
    {
        PopUpTimer();
        ReviveTimer();

        if (Input.GetKeyDown(KeyCode.Escape) && GameManager.Instance.CurrentGameState == GameState.Popup)
        {
            CloseButton_OnClick();
        }
    }

    void PopUpTimer()
    {
        if (isTimerEnable)
        {
            timePassed += Time.deltaTime;

            float countdown = timerTimeout - timePassed;

            if (countdown < 0)
            {
                watchAndReviveButton.enabled = false;
                isTimerEnable = false;
                ReportSaveMeAnalytics("saveme.skip");
                GoToResult();
            }
            else
            {
                timerImage.fillAmount = countdown / timerTimeout;
            }
        }
    }

    void ReviveTimer()
    {
        if (reviveTimerEnable)
        {
            revivedtimePassed += Time.deltaTime * 2;
            timePassed = 0;
            int secondsLeft = revivetimerOut - (int)revivedtimePassed;

            if (secondsLeft < 1)
            {
                isTimerEnable = false;
                ReviveLogic();
            }
            else if (reviveCountDownlabel.text != secondsLeft.ToString())
            {
                reviveCountDownlabel.transform.DOPunchScale(new Vector3(1.05f, 1.05f, 1.05f), fadeDuration, 10, 1f);
                AudioManager.PlayAudioWithKey("Countdown");
                reviveCountDownlabel.text = secondsLeft.ToString();
            }
        }
    }

    protected override void Show()
    {
        rivals = new List<FacebookUser>(FBManager.Instance.fakeFBUsers);
        rivals = rivals.OrderByDescending(i => i.score).ToList();
        base.Show();
        timePassed = 0f;
        revivedtimePassed = 0f;
        this.Transform.localScale = Vector3.one;
        isTimerEnable = true;
        SetCharacter();
        PlayerPrefs.Save();
        CurrentCoins = StatisticsManager.Instance.Coins;
        watchAndReviveButton.enabled = true;
        LoadInterstitial();
    }

    void SetCharacter()
    {
        if (characterParent.childCount == 1)
        {
            DestroyImmediate(characterParent.GetChild(0).gameObject);
        }

        shopItemCharacter = Instantiate(ShopManager.Instance.GetCharacter((CharacterType)StatisticsManager.Instance.CurrentCharacterID));
        SetFreeGiftPopUp();
    }

    void SetFreeGiftPopUp()
    {
        //Setting Position
        Transform shopItemPosition = shopItemCharacter.transform;
        shopItemPosition.parent = characterParent;
        shopItemPosition.localScale = Vector3.one;
        shopItemPosition.localPosition = new Vector3(0f, 0f, 0f);
        shopItemPosition.localEulerAngles = shopItemCharacter.NeedsSpecialRotation() ? new Vector3(0f, -30f, 35f) : new Vector3(5f, 35f, 10f);

        //hiding effect
        ParticleSystem[] particleEffects = shopItemCharacter.GetComponentsInChildren<ParticleSystem>();

        foreach (ParticleSystem particle in particleEffects)
        {
            particle.gameObject.SetActive(false);
        }

        SkinComponent sc = shopItemCharacter.SkinComponent;
        if (sc != null)
        {
            sc.SwitchEffectsGUI(true);
            sc.SkullSwitchEffectsGUI(true);
            sc.PopCornSwitchEffectGUI(true);
        }
    }

    void ReportSaveMeAnalytics(string analyticsKey)
    {
        StatisticsManager sm = StatisticsManager.Instance;

        string characterName = Enum.GetName(typeof(CharacterType), sm.LastCharacterID);
        double doubleMinute = sm.TotalGameTime.TotalMinutes;

        Dictionary<string, object> customParameters = new Dictionary<string, object>
        {
            { "SumMinutesInGame", doubleMinute },
            { "CharName", characterName }
        };

        UnityEngine.Analytics.Analytics.CustomEvent(analyticsKey, customParameters);
    }

    public void ReviveTokenButton_OnClick()
    {
        ReportSaveMeAnalytics("saveme.coins");

        if (StatisticsManager.Instance.ReviveTokens >= savePrice)
        {
            CountDownScreen();
        }
        else
        {
            SoundManager.Instance.Play("no_money", false);
            reviveButtonTransform.DOShakePosition(0.2f, 1, 10, 90, false, true);
        }
    }

    public void WatchVideo_OnClick()
    {
        timePassed = 0f;
        reviveTimerEnable = false;
        watchAndReviveButton.enabled = false;

        AdColony.Ads.OnRewardGranted += OnVideoEndedhandler;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdEndedEvent;

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            GenericPanelPopup popup = UIManager.Instance.OpenModal<GenericPanelPopup>();
            popup.SetGenericPopup("ui.popup.nointernet.header", "ui.popup.nointernet.body", "ui.popup.nointernet.button");
            AdColony.Ads.OnRewardGranted -= OnVideoEndedhandler;
            IronSourceEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdEndedEvent;
        }
        else
        {
            if (MediationWrapper.IsVideoAvailable())
            {
                isTimerEnable = false;
                isFreeLife = true;
                MediationWrapper.ShowVideo();
                IronSourceEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdEndedEvent;
                IronSourceEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdEndedEvent;
            }
            else if (IronSource.Agent.isRewardedVideoAvailable())
            {
                isTimerEnable = false;
                isFreeLife = true;
                IronSource.Agent.showRewardedVideo();
            }
            else
            {
                GenericPanelPopup popup = UIManager.Instance.OpenModal<GenericPanelPopup>();
                popup.SetGenericPopup("ui.popup.noads.header", "ui.popup.noads.body", "ui.popup.noads.button");
                IronSourceEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdEndedEvent;
                IronSourceEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdEndedEvent;
            }
        }
    }

    void OnVideoEndedhandler(string zoneId, bool success, string name, int amount)
    {
        if (success)
        {
            CountDownScreen();
        }
        else
        {
            GoToResult();
        }

        Debug.Log("Callback for interstitial 3");

        AdColony.Ads.OnRewardGranted -= OnVideoEndedhandler;
        IronSourceEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdEndedEvent;
    }

    void RewardedVideoAdEndedEvent(IronSourcePlacement ssp)
    {
        Debug.Log("Callback for interstitial 1");
        CountDownScreen();
        IronSourceEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdEndedEvent;
    }

    void RewardedVideoAdEndedEvent()
    {
        Debug.Log("Callback for interstitial 2");
        CountDownScreen();
        IronSourceEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdEndedEvent;
    }

    void EnableVideo()
    {
        if (StatisticsManager.Instance.IsSaveMeVideo && StatisticsManager.Instance.ReviveTokens < savePrice)
        {
            watchAndReviveButton.gameObject.SetActive(true);
            reviveButton.gameObject.SetActive(false);
            StatisticsManager.Instance.IsSaveMeVideo = false;
        }
        else
        {
            watchAndReviveButton.gameObject.SetActive(false);
            reviveButton.gameObject.SetActive(true);
        }
    }

    public void CloseButton_OnClick()
    {
        ReportSaveMeAnalytics("saveme.skip");
        GoToResult();
    }

    void ReScalePopUp()
    {
        this.Transform.DOScale(Vector3.zero, 0.2f);
    }

    void ReviveCelebration()
    {
        explosions_FX.Play();
        AudioManager.PlayAudioWithKey("death2");
    }

    void ActiveShieldOnRevive()
    {
        LevelManager.Instance.Character.ActivateShield();
    }

    void CountDownScreen()
    {
        countDownCanvas.SetActive(true);
        reviveTimerEnable = true;
    }

    void ReviveLogic()
    {
        ReviveCelebration();
        ReScalePopUp();

        if (isFreeLife)
        {
            isFreeLife = false;
        }
        else
        {
            StatisticsManager.Instance.ReviveTokens -= savePrice;
        }

        int tokensShown;

        if (StatisticsManager.Instance.ReviveTokens < 0)
        {
            tokensShown = 0;
        }
        else
        {
            tokensShown = StatisticsManager.Instance.ReviveTokens;
        }

        reviveButton.enabled = false;
        closeButton.enabled = false;
        reviveTokenLabel.text = tokensShown.ToString();
        reviveTokensTransform.DOPunchScale(new Vector3(1.2f, 1.2f, 1f), fadeDuration, 10, 1f);
        isTimerEnable = false;
        reviveTimerEnable = false;

        Scheduler.Instance.CallMethodWithDelay(this, () =>
        {
            gameManager.SaveGame();
            PlayerPrefs.Save();

            if (UnpauseOnScreenTapped != null)
            {
                UnpauseOnScreenTapped();
            }

            OnHideEnd = () =>
            {
                reviveButton.enabled = true;
                closeButton.enabled = true;
                OnHideEnd = null;
            };

            Hide();
            ActiveShieldOnRevive();
            SingletonMonoBehaviour<ChunkCleaner>.Instance.Clean();
        }, 0.55f);
    }

    void GoToResult()
    {
        if (StatisticsManager.Instance.SessionGamesCount >= randomInterstitial && StatisticsManager.Instance.Level > 2 && OnlineSettingsManager.Settings.HighBoundaryRandomAd != 0)
        {

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                AfterResult();
            }
            else
            {
                ShowInterstitial();

                Scheduler.Instance.CallMethodWithDelay(this, () =>
                {
                    AfterResult();
                }, 0.5f);
            }
        }
        else
        {
            AfterResult();
        }
    }

    void AfterResult()
    {      
        //if skipping the mission in the end of session changing LastMission to First one
        if ((StatisticsManager.Instance.OnBoardingMissionsSaved == 1 && StatisticsManager.Instance.OnBoardingExpired == false)
            || (StatisticsManager.Instance.CurrentLevelFromTotalExperience >= 4 && StatisticsManager.Instance.OnBoardingExpired == false))
        {
            if (MissionManager.Instance.SavedMission.ID == OnlineSettingsManager.Settings.OnBoardingMissions[0].ID)
            {
                TutorialManager.isOff = true;
                TutorialManager.isOver = true;
                MissionManager.Instance.SkipMission();
                StatisticsManager.Instance.OnBoardingExpired = true;
            }
        }

        isTimerEnable = false;
        reviveTimerEnable = false;
        isFreeLife = false;

        Dictionary<string, object> parameters = new Dictionary<string, object> { { "Revives", StatisticsManager.Instance.ReviveTokens } };
        AnalyticsManager.Instance.LogFlowEvent("UI_Screen_GameoverUI", parameters);

        int score = StatisticsManager.Instance.Score;

        if (score >= StatisticsManager.Instance.HighScore)
        {
            UIManager.Instance.OpenModal<HighscorePanelPopup>();
        }
        else if (StatisticsManager.Instance.IsFirstFlowCompleted)
        {
            if (StatisticsManager.Instance.Score >= StatisticsManager.Instance.SessionHighScore && StatisticsManager.Instance.SessionHighScore >= StatisticsManager.Instance.DailyScore && !StatisticsManager.Instance.IsDailyChallengeCompleted)
            {
                StatisticsManager.Instance.SessionHighScore = StatisticsManager.Instance.Score;
                StatisticsManager.Instance.DailyScore = StatisticsManager.Instance.SessionHighScore;

                if (ShowDaily())
                {
                    GameManager.Instance.UpdateDailyChallenge(StatisticsManager.Instance.DailyScore);
                    UIManager.Instance.OpenModal<LeaderBoardPanel>();

                    if (StatisticsManager.Instance.SessionGamesCount == randomRun)
                    {
                        randomRun += 1;
                    }
                }
                else if (!ShowDaily() && StatisticsManager.Instance.FBSessionAppereance >= StatisticsManager.Instance.AfterOnBoardingSessionCount && !StatisticsManager.Instance.IsFBIncentivizeShown && !StatisticsManager.Instance.IsLoggedToFacebook)
                {
                    ShowFBPopUpCheck();
                }
                else if (interstitialShown)
                {
                    if (StatisticsManager.Instance.ShowNoAdsPopup)
                    {
                        interstitialShown = false;
                        UIManager.Instance.OpenModal<NoAdsPopup>();
                    }
                    else
                    {
                        gameManager.CurrentGameState = GameState.Result;
                    }
                }
                else
                {
                    gameManager.CurrentGameState = GameState.Result;
                }
            }
            else
            {
                if (!ShowDaily() && StatisticsManager.Instance.FBSessionAppereance >= StatisticsManager.Instance.AfterOnBoardingSessionCount && !StatisticsManager.Instance.IsFBIncentivizeShown && !StatisticsManager.Instance.IsLoggedToFacebook)
                {
                    ShowFBPopUpCheck();
                }
                else if (interstitialShown)
                {
                    if (StatisticsManager.Instance.ShowNoAdsPopup)
                    {
                        interstitialShown = false;
                        UIManager.Instance.OpenModal<NoAdsPopup>();
                    }
                    else
                    {
                        gameManager.CurrentGameState = GameState.Result;
                    }
                }
                else
                {
                    gameManager.CurrentGameState = GameState.Result;
                }
            }
        }
        else if (interstitialShown)
        {
            if (StatisticsManager.Instance.ShowNoAdsPopup)
            {
                interstitialShown = false;
                UIManager.Instance.OpenModal<NoAdsPopup>();
            }
            else
            {
                gameManager.CurrentGameState = GameState.Result;
            }
        }
        else
        {
            gameManager.CurrentGameState = GameState.Result;
        }

        interstitialShown = false;
        Hide();
    }

    public bool ShowDaily()
    {
        FacebookUser user = rivals[rivals.Count - 1];

        if (StatisticsManager.Instance.DailyScore > user.score)
        {
            if (StatisticsManager.Instance.IsDailyChallengeCompleted)
            {
                return false;
            }
            else
            {
                rivals.RemoveAt(rivals.Count - 1);
                return true;
            }
        }
        else
        {
            return false;
        }
    }

    public int RandomRun()
    {
        int i = UnityEngine.Random.Range(2, 5);
        return i;
    }

    public int RandomInterstitial()
    {
        //RANDOM INTERSTITIAL
        int i = UnityEngine.Random.Range(OnlineSettingsManager.Settings.LowBoundaryRandomAd, OnlineSettingsManager.Settings.HighBoundaryRandomAd);
        return i;
    }

    private void UpdateOnboardingCount()
    {
        StatisticsManager.Instance.NValue = StatisticsManager.Instance.NValue + 2;
        int v = StatisticsManager.Instance.NValue;

        if (StatisticsManager.Instance.AfterOnBoardingSessionCount < 17)
        {
            StatisticsManager.Instance.AfterOnBoardingSessionCount = StatisticsManager.Instance.AfterOnBoardingSessionCount * 2;
        }
        else
        {
            v = 7;
            StatisticsManager.Instance.AfterOnBoardingSessionCount += v;
        }
    }

    void ShowFBPopUpCheck()
    {
        if (COPPAManager.Instance.IsCoppaBehaviour)
        {
            gameManager.CurrentGameState = GameState.Result;
        }
        else
        {
            if (StatisticsManager.Instance.SessionGamesCount == randomRun)
            {
                gameManager.CurrentGameState = GameState.FacebookIncentive;
                UpdateOnboardingCount();
                StatisticsManager.Instance.IsFBIncentivizeShown = true;
            }
            else
            {
                gameManager.CurrentGameState = GameState.Result;
            }
        }
    }

    void ShowInterstitial()
    {
        if (StatisticsManager.Instance.NoAds)
        {
            return;
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            gameManager.CurrentGameState = GameState.Result;
        }
        else
        {
            if (IronSource.Agent.isInterstitialReady())
            {
                GameManager.Instance.VideoStart();
                IronSource.Agent.showInterstitial();

                StatisticsManager.Instance.VideosWatched++;
                randomInterstitial = RandomInterstitial() + StatisticsManager.Instance.SessionGamesCount;
                interstitialShown = true;
            }
            else if (MediationWrapper.IsVideoAvailable())
            {
                GameManager.Instance.VideoStart();
                MediationWrapper.ShowVideo();

                StatisticsManager.Instance.VideosWatched++;
                randomInterstitial = RandomInterstitial() + StatisticsManager.Instance.SessionGamesCount;
                interstitialShown = true;
            }
            else
            {
                gameManager.CurrentGameState = GameState.Result;
            }
        }
    }

    public void LoadInterstitial()
    {
        IronSource.Agent.loadInterstitial();
    }
    #endregion
}
