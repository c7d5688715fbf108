/*
 * Drives the title screen before a run. It slides the logo and button bar in and out, and a
 * pointer-down on the tap area starts the game once the intro slide has finished. It also routes
 * the shop, settings, leaderboard and score-multiplier buttons. Show opens the distance modal and,
 * after the first flow, may open the new-character popup and the daily challenge leaderboard. The
 * multiplier button runs a rewarded-video flow: the AdColony and IronSource reward handlers are
 * subscribed just before a video and removed once a reward arrives or no video plays. A granted
 * reward turns on the candy multiplier, and Update refreshes the timer label every frame.
 */
using System;
using AdColony;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class StartPanel : PanelBase {
    private const string HOLD_KEY = "ui.screen.taptostart.taptostart";
    private const string COOLDOWN_KEY = "ui.screen.taptostart.multiplier.cooldown";
    private const string MULT_LEFT_KEY = "ui.screen.taptostart.multiplier.left";

    /// <summary>
    /// Raised by TapToPlay_OnHold only while the game is in TapToStart and the intro slide has
    /// finished.
    /// </summary>
    public static event Action OnScreenTapped;

    [SerializeField] private Button ShopButton;
    [SerializeField] private Button MultiplierButton;
    [SerializeField] private Button LeaderboardButton;
    [SerializeField] private Button SettingsButton;
    [SerializeField] private EventTrigger TapToPlayEvent;
    [SerializeField] private TextMeshProUGUI MultiplierLabel;
    [SerializeField] private TextMeshProUGUI MultipliaerAmountLabel;
    [SerializeField] private GameObject MultipliaerAmount;
    [SerializeField] private RectTransform Logo;
    [SerializeField] private RectTransform Buttons;
    [SerializeField] private TextMeshProUGUI TapToFlyLabel;
    [SerializeField] private Image characterImage;
    [SerializeField] private Image timerImage;
    [SerializeField] private Image backGroundImage;
    [SerializeField] private Image tvIcon;
    [SerializeField] private Image nobutton;
    [SerializeField] private GameObject buttonOff;
    [SerializeField] private GameObject buttonOn;

    private bool isOpen;
    /// <summary>
    /// Anchored Y values: the button bar starts 200 units below its rest position at 0, and the
    /// logo drops from 0 to -412.
    /// </summary>
    private float ButtonsHiddenPosition = -200f;
    private float LogoShownPosition = -412f;
    /// <summary>
    /// Stays true until the button bar's show tween completes, so taps during the intro do not
    /// start a run; it starts true.
    /// </summary>
    private bool isShowing = true;
    /// <summary>
    /// time is the cooldown left before the next free video, and mTime is the remaining multiplier
    /// duration; UpdateMultiplierLabel reloads both every frame.
    /// </summary>
    private TimeSpan time;
    private TimeSpan mTime;
    private int session;
    Color32 greyColor = new Color32(139, 139, 139, 255);
    /// <summary>
    /// One-shot flag: while it is set, the next label update that sees a running multiplier plays
    /// the sparks once and clears it.
    /// </summary>
    private bool sparksIsActive;

    [SerializeField] private ParticleSystem sparksParticles;
    [SerializeField] private Transform sparktransform;
    /// <summary>
    /// Created in Init under sparktransform; the Play and Stop calls in UpdateMultiplierLabel need
    /// Init to have run first.
    /// </summary>
    ParticleSystem clone;
    private bool availableCharacterspushed;



    public override void Initialize(Transform active, Transform inactive) {
        base.Initialize(active, inactive);
        ShopButton.onClick.AddListener(Shop_OnClick);
        MultiplierButton.onClick.AddListener(MultiplierButton_OnClick);
        LeaderboardButton.onClick.AddListener(Leaderboard_OnClick);
        SettingsButton.onClick.AddListener(Settings_OnClick);

        // The entry is added at runtime with PointerDown, so the tap area reacts on press rather
        // than on release.
        EventTrigger.Entry entryPointerHold = new EventTrigger.Entry();
        entryPointerHold.eventID = EventTriggerType.PointerDown;
        entryPointerHold.callback.AddListener((data) => {
            TapToPlay_OnHold();
        });
        TapToPlayEvent.triggers.Add(entryPointerHold);

        session = SingletonMonoBehaviour<StatisticsManager>.Instance.TotalSessionCount;
    }

    public override void Init() {
        base.Init();
        // Initialize position of the sparksParticles
        clone = Instantiate(sparksParticles);
        clone.transform.SetParent(sparktransform);
        clone.transform.position = sparktransform.position;
        clone.transform.localScale = new Vector3(1f, 1f, 1f);

        // mTime is only filled by UpdateMultiplierLabel, so this sees a running multiplier only if
        // a label update has already happened.
        if (mTime.TotalSeconds > 0) {
            // If we have reward to multiply play particles
            sparksIsActive = true;
        }
    }

    protected override void Show() {
        base.Show();
        isShowing = true;
        Logo.DOAnchorPosY(0, 0f);
        // Snapping is on, so the logo lands on whole units while easing from 0 down to -412 over
        // 0.4 s.
        Logo.DOAnchorPosY(LogoShownPosition, 0.4f, true).SetEase(Ease.OutExpo);
        Logo.transform.localScale = new Vector3(0.6f, 1.5f, 1f);
        // Nested callbacks give a squash and stretch: start at 0.6x1.5, head to 1.3x0.8 at 0.2 s,
        // to 0.8x1.3 at 0.4 s, and settle at 1x1 from 0.6 s, each step taking 0.2 s.
        SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, () => {
            Logo.DOScaleX(1.3f, 0.2f).SetEase(Ease.OutCubic);
            Logo.DOScaleY(0.8f, 0.2f).SetEase(Ease.OutCubic);
            SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, () => {
                Logo.DOScaleX(0.8f, 0.2f).SetEase(Ease.InCubic);
                Logo.DOScaleY(1.3f, 0.2f).SetEase(Ease.InCubic);

                SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, () => {
                    Logo.DOScaleX(1.0f, 0.2f).SetEase(Ease.InOutBack);
                    Logo.DOScaleY(1.0f, 0.2f).SetEase(Ease.InOutBack);
                }, 0.2f);
            }, 0.2f);
        }, 0.2f);

        Buttons.DOAnchorPosY(ButtonsHiddenPosition, 0f);
        // Completing the slide-in clears isShowing, which is what enables tap-to-play.
        Buttons.DOAnchorPosY(0.0f, 0.4f, true).SetEase(Ease.OutExpo).OnComplete(() => {
            isShowing = false;
        });

        // The stored id is cast to CharacterType to look up the sprite of the selected character.
        ShopItemCharacter currentCharacter = SingletonMonoBehaviour<ShopManager>.Instance.GetCharacter((CharacterType)SingletonMonoBehaviour<StatisticsManager>.Instance.CurrentCharacterID);
        characterImage.sprite = currentCharacter.CharacterImage;

        SingletonMonoBehaviour<UIManager>.Instance.OpenModal<DistancePanel>();

        if (SingletonMonoBehaviour<StatisticsManager>.Instance.IsFirstFlowCompleted) {
            // A mismatch between the available in-app count and the stored count shows the popup
            // once. The flag and the new count are then saved, so the same count does not trigger
            // it again.
            if (SingletonMonoBehaviour<ShopManager>.Instance.AvailableInApps.Count != SingletonMonoBehaviour<StatisticsManager>.Instance.AvailableCharacterAmount && !SingletonMonoBehaviour<StatisticsManager>.Instance.IsNewCharacterShown) {
                DisplayNewCharacter();
                SingletonMonoBehaviour<StatisticsManager>.Instance.IsNewCharacterShown = true;
                SingletonMonoBehaviour<StatisticsManager>.Instance.AvailableCharacterAmount = SingletonMonoBehaviour<ShopManager>.Instance.AvailableInApps.Count;
            }
            // Not opened when returning from the Result state, so the leaderboard does not pop up
            // right after a run.
            if (SingletonMonoBehaviour<StatisticsManager>.Instance.IsFirstFlowCompleted && SingletonMonoBehaviour<GameManager>.Instance.PreviousGameState != GameState.Result) {
                OpenDailyChallenge();
            }
        }

    }

    /// <summary>
    /// base.Hide waits for the buttons to finish sliding out (0.3 s, InBack), so the panel stays
    /// visible during its exit.
    /// </summary>
    protected override void Hide() {
        Logo.DOAnchorPosY(0, 0.2f).SetEase(Ease.InOutQuad);

        TapToFlyLabel.DOFade(0, 0.25f);
        Buttons.DOAnchorPosY(ButtonsHiddenPosition, 0.3f).SetEase(Ease.InBack).OnComplete(() => {
            base.Hide();
        });
    }

    private void TapToPlay_OnHold() {
        if (OnScreenTapped != null && SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState == GameState.TapToStart && !isShowing) {
            OnScreenTapped();
        }
    }

    void Update() {
        UpdateMultiplierLabel();
        CloseOnBackButtonPressed();
    }

    private void Shop_OnClick() {
        SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState = GameState.Characters;
    }

    private void CloseOnBackButtonPressed() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            // When isOpen is false, Escape opens the close-game popup; when it is true, Escape
            // only clears it.
            if (isOpen) {
                isOpen = false;
            } else {
                SingletonMonoBehaviour<UIManager>.Instance.OpenModal<ClosePopUp>();
            }
        }
    }

    public void OpenDailyChallenge() {
        // A negative interval means the daily window has passed: score and completion reset before
        // ResetDailyChallenge.
        if (SingletonMonoBehaviour<StatisticsManager>.Instance.LastDailyChallengeInterval.TotalSeconds < 0) {
            SingletonMonoBehaviour<StatisticsManager>.Instance.DailyScore = 0;
            SingletonMonoBehaviour<StatisticsManager>.Instance.IsDailyChallengeCompleted = false;
            SingletonMonoBehaviour<StatisticsManager>.Instance.ResetDailyChallenge();
        }
        // LeaderboardDisplayedOnEnable lets the leaderboard open only once while that flag stays
        // true.
        if (!SingletonMonoBehaviour<StatisticsManager>.Instance.IsDailyChallengeCompleted && !SingletonMonoBehaviour<StatisticsManager>.Instance.LeaderboardDisplayedOnEnable) {
            SingletonMonoBehaviour<GameManager>.Instance.UpdateDailyChallenge(SingletonMonoBehaviour<StatisticsManager>.Instance.DailyScore);
            SingletonMonoBehaviour<UIManager>.Instance.OpenModal<LeaderBoardPanel>();
            SingletonMonoBehaviour<StatisticsManager>.Instance.LeaderboardDisplayedOnEnable = true;
            SingletonMonoBehaviour<StatisticsManager>.Instance.IsLeaderBoardShown = true;
        }
    }

    private void DisplayNewCharacter() {
        if (SingletonMonoBehaviour<ShopManager>.Instance.ShowNewCharacter) {
            SingletonMonoBehaviour<UIManager>.Instance.OpenModal<NewCharacterUnlockedPopUp>();
            SingletonMonoBehaviour<ShopManager>.Instance.ShowNewCharacter = false;
        }
    }

    private void PushNewList()
    {
        if (!availableCharacterspushed && SceneLoader.info)
        {
            SingletonMonoBehaviour<ShopManager>.Instance.AddToAvailableCharacters();
            availableCharacterspushed = true;
        }
    }

    private void MultiplierButton_OnClick() {
        if (SingletonMonoBehaviour<StatisticsManager>.Instance.MultiplierVideosWatched == 0) {
           MultiplyVideo();

        } else {
            MultiplyVideo();
        }
    }

    private void MultiplyVideo() {
        // Removing before adding keeps each handler subscribed at most once, however often the
        // button is pressed.
        AdColony.Ads.OnRewardGranted -= OnvideoEndedhandler;
        IronSourceEvents.onRewardedVideoAdRewardedEvent -= IronSourceHandler;
        AdColony.Ads.OnRewardGranted += OnvideoEndedhandler;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += IronSourceHandler;
        // A video is offered only when no multipliers are active and the cooldown has elapsed; any
        // other case falls through to the message below.
        bool hasMultipliers = SingletonMonoBehaviour<StatisticsManager>.Instance.ActiveMultipliers > 0;
        if (hasMultipliers == false) {

            bool canWatchForFree = SingletonMonoBehaviour<StatisticsManager>.Instance.LastMultiplierVideoInterval.TotalSeconds <= 0;
            if (canWatchForFree) {

                // Offline, no reward callback can arrive, so the popup is shown and both handlers
                // are removed.
                if (Application.internetReachability == NetworkReachability.NotReachable) {
                    var popup = SingletonMonoBehaviour<UIManager>.Instance.OpenModal<GenericPanelPopup>();
                    popup.SetGenericPopup("ui.popup.nointernet.header", "ui.popup.nointernet.body", "ui.popup.nointernet.button");
                    AdColony.Ads.OnRewardGranted -= OnvideoEndedhandler;
                    IronSourceEvents.onRewardedVideoAdRewardedEvent -= IronSourceHandler;
                    return;
                }

                // The mediation wrapper is tried first and the IronSource agent second; if neither
                // has a video, a no-ads popup replaces it.
                if (MediationWrapper.IsVideoAvailable()) {
                    MediationWrapper.ShowVideo();
                    SingletonMonoBehaviour<AnalyticsManager>.Instance.LogFBEvent("VideoWatched", "MultiplyScore");
                }
                else if (IronSource.Agent.isRewardedVideoAvailable()) {
                    IronSource.Agent.showRewardedVideo();
                    SingletonMonoBehaviour<AnalyticsManager>.Instance.LogFBEvent("VideoWatched", "MultiplyScore");

                } else {

                    var popup = SingletonMonoBehaviour<UIManager>.Instance.OpenModal<GenericPanelPopup>();
                    popup.SetGenericPopup("ui.popup.noads.header", "ui.popup.noads.body", "ui.popup.noads.button");

                    AdColony.Ads.OnRewardGranted -= OnvideoEndedhandler;
                    IronSourceEvents.onRewardedVideoAdRewardedEvent -= IronSourceHandler;
                    return;
                }
                // Returns with both handlers still subscribed; the reward callbacks remove them.
                return;
            }

        }

        // No video in this path: either a blank blink while a multiplier runs, or the cooldown
        // text followed by the label's current countdown.
        AdColony.Ads.OnRewardGranted -= OnvideoEndedhandler;
        IronSourceEvents.onRewardedVideoAdRewardedEvent -= IronSourceHandler;
        if (SingletonMonoBehaviour<StatisticsManager>.Instance.MultiplierTimeSpan.TotalSeconds > 0) {
            ShowMessage(string.Empty);
        } else {
            ShowMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey(COOLDOWN_KEY) + MultiplierLabel.text);
        }
        UpdateMultiplierLabel();
    }
    private void Leaderboard_OnClick() {
        // In COPPA mode a popup is shown instead of the platform leaderboard.
        if (SingletonMonoBehaviour<COPPAManager>.Instance.IsCoppaBehaviour == false) { 
            SingletonMonoBehaviour<GameCenterManager>.Instance.OpenLeaderboard();
        } else {
            SingletonMonoBehaviour<UIManager>.Instance.OpenModal<GenericPanelPopup>().SetGenericPopup("ui.popup.nointernet.header", "ui.popup.nogamecenter.body", "ui.popup.nointernet.button");
        }
    }

    private void Settings_OnClick() {
        SingletonMonoBehaviour<UIManager>.Instance.CloseMenu();
        // DOComplete(true) jumps the button tweens to their end values and fires their callbacks
        // before the state changes.
        Buttons.DOComplete(true);
        SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState = GameState.Settings;
    }

    /// <summary>
    /// Picks the button look from the cooldown and the multiplier. At 0 s cooldown the free label,
    /// white icon and button-off show, and sparks are re-armed. With cooldown left and a multiplier
    /// running, the multiplier countdown and button-on show, and sparks play once. With cooldown
    /// left and no multiplier, double candies are cleared and the cooldown countdown shows.
    /// </summary>
    public void UpdateMultiplierLabel() {
        // Uses mTime from the previous call, because it is reloaded on the next lines.
        MultipliaerAmount.SetActive(mTime.TotalSeconds > 0);
        time = SingletonMonoBehaviour<StatisticsManager>.Instance.LastMultiplierVideoInterval;
        mTime = SingletonMonoBehaviour<StatisticsManager>.Instance.MultiplierTimeSpan;



        bool canShowForFree = time.TotalSeconds <= 0;
        if (canShowForFree) {
            MultiplierLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey("ui.screen.taptostart.multiplier");
            buttonOff.SetActive(true);
            buttonOn.SetActive(false);
            sparksIsActive = true;
            nobutton.gameObject.SetActive(false);
            tvIcon.color = Color.white;
            backGroundImage.color = Color.white;

        } else {
            if (time.TotalSeconds > 0) {
                tvIcon.color = greyColor;
                backGroundImage.color = greyColor;
                buttonOff.SetActive(true);
                buttonOn.SetActive(false);
                if (mTime.TotalSeconds > 0) {
                    // Under one hour uses minutes and seconds; for example 45 minutes uses ToMMSS,
                    // while 1.5 hours uses ToHHMMSS.
                    MultiplierLabel.text = (mTime.TotalHours < 1) ? mTime.ToMMSS() : mTime.ToHHMMSS();
                    buttonOff.SetActive(false);
                    buttonOn.SetActive(true);
                    if (sparksIsActive) {
                        clone.Play();
                        sparksIsActive = false;
                        nobutton.gameObject.SetActive(true);
                    }
                } else {
                    //It means that the multiplier is over
                    SingletonMonoBehaviour<StatisticsManager>.Instance.IsDoubleCandiesActive = false;
                    MultiplierLabel.text = (time.TotalHours < 1) ? time.ToMMSS() : time.ToHHMMSS();
                    buttonOff.SetActive(true);
                    buttonOn.SetActive(false);
                    sparksIsActive = false;
                    clone.Stop();
                    nobutton.gameObject.SetActive(false);
                }
            } else {
                MultiplierLabel.text = string.Empty;
                tvIcon.color = Color.white;
                backGroundImage.color = Color.white;
                buttonOff.SetActive(true);
                buttonOn.SetActive(false);


                sparksIsActive = false;
                nobutton.gameObject.SetActive(false);


            }
        }
    }


    /// <summary>
    /// AdColony callback: only a successful grant activates the multiplier, but both handlers are
    /// removed in either case.
    /// </summary>
    private void OnvideoEndedhandler(string zoneId, bool success, string name, int amount) {
        if (success) {
            OnVideoEnded();
        } else {
            UpdateMultiplierLabel();
        }
        AdColony.Ads.OnRewardGranted -= OnvideoEndedhandler;
        IronSourceEvents.onRewardedVideoAdRewardedEvent -= IronSourceHandler;
    }

    /// <summary>
    /// The IronSource rewarded event always grants the multiplier, then removes both handlers.
    /// </summary>
    private void IronSourceHandler(IronSourcePlacement ssp) {
        OnVideoEnded();
        AdColony.Ads.OnRewardGranted -= OnvideoEndedhandler;
        IronSourceEvents.onRewardedVideoAdRewardedEvent -= IronSourceHandler;
    }

    /// <summary>
    /// Activates the multiplier, counts the bonus, records the time from GameManager.Date,
    /// schedules the reminder notification and redraws the label.
    /// </summary>
    private void OnVideoEnded() {
        SingletonMonoBehaviour<StatisticsManager>.Instance.ActivateCandyMultiplier();

        SingletonMonoBehaviour<StatisticsManager>.Instance.BonusTimes++;
        SingletonMonoBehaviour<ProposalManager>.Instance.LastMultiplierTime = SingletonMonoBehaviour<GameManager>.Instance.Date;
        //We schedule notification
        SingletonMonoBehaviour<NotifyManager>.Instance.RegisterMultiplierNotification();

        UpdateMultiplierLabel();
    }

    private void OnVideoError(string error) {
        Debug.Log("IronSource video error: " + error);
    }

    /// <summary>
    /// DOKill cancels an earlier blink. The zero-length fades with delays show the text at 0 s,
    /// hide it at 0.2 s, show it at 0.3 s, hide it at 0.5 s and show it at 0.6 s. At 1.0 s the hold
    /// prompt is restored.
    /// </summary>
    private void ShowMessage(string message) {
        TapToFlyLabel.DOKill();
        TapToFlyLabel.text = message;

        TapToFlyLabel.DOFade(1, 0);
        TapToFlyLabel.DOFade(0, 0).SetDelay(0.2f);
        TapToFlyLabel.DOFade(1, 0).SetDelay(0.3f);
        TapToFlyLabel.DOFade(0, 0).SetDelay(0.5f);
        TapToFlyLabel.DOFade(1, 0).SetDelay(0.6f);
        TapToFlyLabel.DOFade(1, 0).SetDelay(1.0f).OnComplete(() => {
            // We restart our holdText
            TapToFlyLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey(HOLD_KEY);
        });
    }
}
