/*
 * Drives the screen shown after a run ends: it shows the score, animates mission completion, shows
 * a row of proposal cards and starts the rewarded-video, purchase, roulette, headstart and sharing
 * flows that those cards offer. Initialize wires the buttons once, while Init and Finish run on
 * each activation and subscribe and unsubscribe the score, level and timer events as a pair. Most
 * timed effects are chained through Scheduler.CallMethodWithDelay and DOTween callbacks, so the
 * delays in one method often line up with delays in another. The StatisticsManager.IsPopUpActive
 * code set here decides what the Android back key does in Update. The selectedProposals list
 * records which card is in each slot, and cards are swapped in place as rewards are claimed.
 */
using DG.Tweening;
using Facebook.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;


public class ResultPanel : PanelBase {
  /// <summary>
  /// Animator bool that plays the gift opening; Show sets it back to false so a reused gift starts
  /// closed.
  /// </summary>
  public static string IS_OPEN_PRESENT_KEY = "IsOpen";

  public static int defaultSkipPrice = 10;

  /// <summary>
  /// Passed to AndroidPlugin.CallStatic in ShareButton_OnClick as the class name, with
  /// SHARING_IMAGE as the method name.
  /// </summary>
  public static string SHARING_MANAGER = "com.veltano.android.SharingManager";
  public static string SHARING_IMAGE = "ShareImage";
  /// <summary>
  /// Encoded to PNG and written to the temporary cache by SavePicure during Initialize.
  /// </summary>
  [SerializeField]
  private Texture2D imageShared;

  [SerializeField]
  private Button StartPanelButton;
  [SerializeField]
  private Button PlayButton;
  [SerializeField]
  private Button HeadstartButton;
  [SerializeField]
  private RectTransform Buttons;
  [SerializeField]
  private RectTransform Ribbon;

  [SerializeField]
  private TextMeshProUGUI ScoreLabel;
  [SerializeField]
  private TextMeshProUGUI CostRouletteLabel;
  [SerializeField]
  private TextMeshProUGUI Spintext;
  [Header("Only Text")]
  [SerializeField]
  private TextMeshProUGUI OnlyTextLabel;

  [SerializeField]
  private string[] textKeys;
  /// <summary>
  /// Holds every card this panel can show; GetProposal looks cards up by their Type, so each
  /// ProposalMenuType used here needs one entry.
  /// </summary>
  [SerializeField]
  private List<Proposal> proposals;

  [Header("CharacterHolders")]
  [SerializeField]
  private RectTransform TryCharacterHolder;
  [SerializeField]
  private RectTransform BuyCharacterHolder;

  [SerializeField]
  private Transform GiftTransform;
  [SerializeField]
  private ParticleSystem openPresentEffect;
  [SerializeField]
  private Animator presentAnimator;
  [SerializeField]
  private Material giftMaterial;
  [SerializeField]
  private Texture[] giftTextures;
  [SerializeField]
  private TextMeshProUGUI characterPricelabel;
  [SerializeField]
  private TextMeshProUGUI tryForFreeLabel;
  [SerializeField]
  private GameObject SkipButton;
  [SerializeField]
  private GameObject rouletteCostObject;
  [SerializeField]
  private GameObject videoWatchObject;
  [SerializeField]
  private TextMeshProUGUI headstartAmountLabel;
  [SerializeField]
  private GameObject HeadstartAmount;
  [SerializeField]
  private TextMeshProUGUI TapToFlyLabel;
  [SerializeField]
  private Image shareLink;
  [SerializeField]
  private ParticleSystem sparks;

  [Header("Mission Labels")]
  [SerializeField]
  private TextMeshProUGUI CostSkipLabel;
  [SerializeField]
  private RectTransform Missionlabel;
  [SerializeField]
  private TextMeshProUGUI newMissionlabel;
  [SerializeField]
  private TextMeshProUGUI missionCompletedlabel;
  [SerializeField]
  private Image blackScreen;
  [SerializeField]
  private Image whiteTop;
  [SerializeField]
  private Image whitebot;
  [SerializeField]
  private Image whiteTopProgres;
  [SerializeField]
  private Image whitebotProgres;

  public GameObject fakeMiddle;
  public GameObject fakeBottom;
  [Header("Roulette First Time")]
  [SerializeField]
  private Image whiteTopRoulette;
  [SerializeField]
  private Image whiteBotRoulette;
  [SerializeField]
  private ParticleSystem fisrtTimeSparksRoulette;
  [SerializeField]
  private Image CandyCostImage;

  [Header("Free Gift First Time")]
  [SerializeField]
  private Image whiteTopFreeGift;
  [SerializeField]
  private Image whiteBotFreeGift;
  [SerializeField]
  private ParticleSystem firstTimeSparksFreeGift;
  [SerializeField]
  private TextMeshProUGUI freelabel;
  [SerializeField]
  private Texture2D newImageShare;

  /// <summary>
  /// Records which reward OnVideoEnded grants when a rewarded video finishes; it goes back to None
  /// after each handled video and in Init.
  /// </summary>
  private AfterVideoAction afterVideoAction;

  public Image secureScreen;
  public RectTransform content;

  public RectTransform notConnected;

  public HorizontalLayoutGroup scrollView;

  public GameObject scrollViewParent;

  /// <summary>
  /// Anchored Y from which Show slides the button row up to 0.
  /// </summary>
  private float ButtonsHiddenPosition = -200f;

  public Button SkipMissionButton;

  /// <summary>
  /// Timings for the free gift sequence in FreeGift_OnClick: move, then scale, then animation,
  /// effect and popup delays measured from the end of the scale.
  /// </summary>
  private float giftScaleDuration = 0.35f;
  private float giftMoveDuration = 0.35f;
  private float giftAnimationDelay = 0.6f;
  private float giftFXDelay = 0.36f;
  private float giftPopupDelay = 0.65f;

  private Sequence playButtonSequence;

  private TextMeshProUGUI FreeGiftTimerLabel;
  private TextMeshProUGUI NextMissionTimerLabel;
  public TextMeshProUGUI FacebookproposalLabel;

  /// <summary>
  /// Proposal types currently in each slot, in display order; ShowProposalResult fills it and
  /// UpdateSelectedProposal swaps entries so the timer handlers test the current contents.
  /// </summary>
  private List<ProposalMenuType> selectedProposals;

  private bool isTryCharacterActive;

  private bool isLastChance;

  /// <summary>
  /// Set by the first ShowSkipButton call so the first mission label position is applied only once;
  /// later calls with the skip button visible move the label to x = -108.
  /// </summary>
  private bool missionTransModified;

  /// <summary>
  /// Preview instance of the trial character made by InitializeLayouterWithCharacter; the purchase,
  /// analytics and price lookups read its IDs.
  /// </summary>
  private ShopItemCharacter shopItemCharacter;

  private const string BUY_NOW_KEY = "ui.screen.result.proposal.tryforfree.buynow";

  private const string LAST_CHANCE_KEY = "ui.screen.result.proposal.lastchance";

  private const string HEADSTART_KEY = "ui.screen.taptostart.headstart";

  private const string SHARE_POSTFIX_KEY = "ui.popup.highscore.share.postfix";

  private const string SHARE_IMAGE_PATH = "share_image.png";




  [Header("RouletteHolders")]
  [SerializeField]
  private List<GameObject> Roulettes;




  private byte[] imageData;

  private string fileName;

  private Mission mission;

  /// <summary>
  /// Experience still to be added to TotalExperience; MissionClaim_OnClick loads it and
  /// UpdateCurrentExperience removes one point per frame.
  /// </summary>
  private int points;

  /// <summary>
  /// Experience needed for the current level, computed as 36 plus the level squared.
  /// </summary>
  private int levelExperience;

  /// <summary>
  /// Level captured in Init; UpdateCurrentExperience compares against it to spot a level-up while
  /// points are being added.
  /// </summary>
  private int currentLevel;

  private DistancePanel distancePanel;

  /// <summary>
  /// Runs once to wire button listeners, cache the timer labels and write the share image. Init
  /// runs on each activation and repeats the roulette and skip setup. GetProposal results are used
  /// here without a null check, so the card list must contain TryForFree, BuyTriedCharacter,
  /// FaceBook, FreeGiftTimer and MissionNextTimer entries.
  /// </summary>
  public override void Initialize(Transform active, Transform inactive) {
    base.Initialize(active, inactive);
    // The headstart button is enabled only after one second, which keeps it from taking a tap
    // during the panel's entry.
    SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, delegate {
      HeadstartButton.enabled = true;
    }, 1.0f);

    StartPanelButton.onClick.AddListener(StartPanel_OnClick);
    PlayButton.onClick.AddListener(Play_OnClick);
    HeadstartButton.onClick.AddListener(Headstart_OnClick);
    // Skipping a mission goes straight to MissionManager; this panel refreshes only the price
    // label, through SetPrice.
    SkipMissionButton.onClick.AddListener(SingletonMonoBehaviour<MissionManager>.Instance.SkipMission);

    shareLink.GetComponent<Button>().onClick.AddListener(ShareButton_OnClick);


    // The multiplier is set from the current level before any experience from this visit is added.
    SetLevelMultiplier();

    GetProposal(ProposalMenuType.TryForFree).Button.onClick.AddListener(TryFree_OnClick);
    GetProposal(ProposalMenuType.BuyTriedCharacter).Button.onClick.AddListener(BuyCharacter_OnClick);
    GetProposal(ProposalMenuType.TryForFree).CloseButton.onClick.AddListener(StartPanel_OnClick);
    GetProposal(ProposalMenuType.BuyTriedCharacter).CloseButton.onClick.AddListener(StartPanel_OnClick);
    GetProposal(ProposalMenuType.FaceBook).Button.onClick.AddListener(FacebookLeaderBoard);


    // Caches the labels so the timer handlers can write to them every tick without a list lookup.
    FreeGiftTimerLabel = GetProposal(ProposalMenuType.FreeGiftTimer).Label;
    NextMissionTimerLabel = GetProposal(ProposalMenuType.MissionNextTimer).Label;
    CostRouletteLabel.text = SingletonMonoBehaviour<StatisticsManager>.Instance.RouletteCost.ToString();
    Spintext.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey("ui.screen.result.proposal.roulette");

    SetRouletteModel();

    ShowSkipButton();



    shareLink.gameObject.SetActive(false);

    SavePicure();

    // From level 3 on, the roulette and free gift are unlocked and the placeholder cards that fill
    // their slots before that are hidden.
    if (SingletonMonoBehaviour<StatisticsManager>.Instance.Level > 2) {
      SingletonMonoBehaviour<ProposalManager>.Instance.IsRouletteAvailable = true;
      SingletonMonoBehaviour<ProposalManager>.Instance.ISFreeGiftFirstTime = true;
      fakeMiddle.SetActive(false);
      fakeBottom.SetActive(false);
    }
  }

  /// <summary>
  /// Prepares the panel for each visit. Event subscriptions added here must be matched by Finish,
  /// or the handlers would keep running on a hidden panel. Proposal cards are hidden first and
  /// shown again only when at least one game has been played, so a first launch shows no cards.
  /// </summary>
  public override void Init() {
    base.Init();
    // Runs before the cards are shown, so a completed mission's claim animation starts along with
    // the rest of the screen.
    UpdateMissionAfterClaim();

    UpdateHeadstartLabel(SingletonMonoBehaviour<StatisticsManager>.Instance.Headstarts);

    SetRouletteModel();

    ShowSkipButton();

    StatisticsManager.OnLastScoreChanged += StatisticsManager_OnLastScoreChanged;
    SingletonMonoBehaviour<ProposalManager>.Instance.FreeChestTimer.OnTimerChanged += FreeChestTimer_OnTimerChanged;
    SingletonMonoBehaviour<ProposalManager>.Instance.NextMissionTimer.OnTimerChanged += NextMissionTimer_OnTimerChanged;
    StatisticsManager.OnLevelChanged += OnLevelChangeAfterMission;
    SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, delegate {
      HeadstartButton.enabled = true;
    }, 1.0f);
    afterVideoAction = AfterVideoAction.None;

    int games = SingletonMonoBehaviour<StatisticsManager>.Instance.GamesCount;

    HideProposals();

    playButtonSequence.Kill();

    distancePanel = SingletonMonoBehaviour<UIManager>.Instance.GetModal<DistancePanel>();
    // With no games yet, ShowProposalResult is skipped and selectedProposals may stay null, which
    // the timer handlers then depend on not reaching.
    if (games > 0) {
      if (SingletonMonoBehaviour<StatisticsManager>.Instance.Level > 2) {
        SingletonMonoBehaviour<ProposalManager>.Instance.IsRouletteAvailable = true;
        SingletonMonoBehaviour<ProposalManager>.Instance.ISFreeGiftFirstTime = true;
        fakeMiddle.SetActive(false);
        fakeBottom.SetActive(false);
      }
      ShowProposalResult();
    }

    // Resets per-run state so the next run starts with the save-me video offered and no roulette
    // candy payout pending.
    SingletonMonoBehaviour<StatisticsManager>.Instance.LastFriendIndex = 0;
    SingletonMonoBehaviour<StatisticsManager>.Instance.IsSaveMeVideo = true;
    SingletonMonoBehaviour<RouletteManager>.Instance.givingCandies = false;
    // Stored as the baseline that UpdateCurrentExperience compares against to detect a level
    // change.
    currentLevel = SingletonMonoBehaviour<StatisticsManager>.Instance.CurrentLevelFromTotalExperience;
  }

  /// <summary>
  /// Undoes each subscription made in Init; the two must stay in step when events are added or
  /// removed.
  /// </summary>
  public override void Finish() {
    base.Finish();

    StatisticsManager.OnLastScoreChanged -= StatisticsManager_OnLastScoreChanged;
    SingletonMonoBehaviour<ProposalManager>.Instance.FreeChestTimer.OnTimerChanged -= FreeChestTimer_OnTimerChanged;
    SingletonMonoBehaviour<ProposalManager>.Instance.NextMissionTimer.OnTimerChanged -= NextMissionTimer_OnTimerChanged;
    StatisticsManager.OnLevelChanged -= OnLevelChangeAfterMission;
  }

  /// <summary>
  /// Restarts the button row slide and resets the 3D gift, because FreeGift_OnClick moves it,
  /// scales it to 70 and opens it.
  /// </summary>
  protected override void Show() {
    base.Show();
    // A zero-duration tween snaps the row to the hidden position before the 0.4 second OutExpo
    // slide to 0 starts.
    Buttons.DOAnchorPosY(ButtonsHiddenPosition, 0f, false);
    Buttons.DOAnchorPosY(0f, 0.4f, true).SetEase(Ease.OutExpo);

    // Picks a random index in 0 to Length minus 1, so giftTextures must hold at least one texture.
    var giftTextIndex = UnityEngine.Random.Range(0, giftTextures.Length);
    giftMaterial.mainTexture = giftTextures[giftTextIndex];
    GiftTransform.localPosition = new Vector3(-100.0f, 0.0f, -130.0f);
    GiftTransform.localScale = new Vector3(45.0f, 45.0f, 45.0f);
    presentAnimator.SetBool(IS_OPEN_PRESENT_KEY, false);
    presentAnimator.Play("GiftIdle");
  }

  public void HidenMethod() {
    Hide();
  }

  public void ShowMethod() {
    Show();
  }

  public void SetPrice() {
    CostSkipLabel.text = SingletonMonoBehaviour<StatisticsManager>.Instance.SkipButtonAmount.ToString();
  }

  public void UnlistenFB() {
  }




  /// <summary>
  /// Needs shopItemCharacter to be set, which happens only in InitializeLayouterWithCharacter.
  /// </summary>
  public string GetBuyableString() {
    return shopItemCharacter.ProductID;
  }

  /// <summary>
  /// Writes the store's localised price for the trial character into the card label.
  /// </summary>
  private void GetCharacterprice() {

    string type = GetBuyableString();

    string price = SingletonMonoBehaviour<ShopManager>.Instance.GetLocalizedPrice(type);

    characterPricelabel.text = price;
  }

  /// <summary>
  /// Each frame adds one pending experience point and handles the Android back key.
  /// </summary>
  private void Update() {

    UpdateCurrentExperience();

    if (Input.GetKeyDown(KeyCode.Escape)) {
      // The value says which overlay is open: 0 means none and goes back as usual, 1 (mission
      // claim running) and 2 (free gift or ad reward running) ignore the key, 3 closes the free
      // gift popup and 4 closes the spent tokens popup.
      switch (SingletonMonoBehaviour<StatisticsManager>.Instance.IsPopUpActive) {
        case 0:
          SingletonMonoBehaviour<GameManager>.Instance.AndroidbackButton(GameState.Result);
          break;
        case 1:
          break;
        case 2:
          break;
        case 3:
          SingletonMonoBehaviour<UIManager>.Instance.CloseModal<FreeGiftPanelPopup>();
          break;
        case 4:
          SingletonMonoBehaviour<UIManager>.Instance.CloseModal<SpentTokensPanelPopup>();
          break;
        default:
          SingletonMonoBehaviour<GameManager>.Instance.AndroidbackButton(GameState.Result);
          break;
      }
    }
  }

  /// <summary>
  /// StartPanel_OnClick and Play_OnClick share the same cleanup and differ only in which
  /// GameManager restart they call.
  /// </summary>
  private void StartPanel_OnClick() {
    RestartGame();
    SingletonMonoBehaviour<GameManager>.Instance.RestartGame();
  }

  private void Play_OnClick() {
    RestartGame();
    SingletonMonoBehaviour<GameManager>.Instance.RestartFromResult();
  }

  /// <summary>
  /// Shared cleanup before leaving the result screen. The trial character is released unless a
  /// trial is still running, so a trial keeps its character for the next run.
  /// </summary>
  private void RestartGame() {
    SingletonMonoBehaviour<ChunkSpawner>.Instance.isCandyChunk = true;
    if (!SingletonMonoBehaviour<StatisticsManager>.Instance.IsTryingCharacter) {
      SingletonMonoBehaviour<ProposalManager>.Instance.ReleaseTryCharacter();
    }
    // isTryCharacterActive is read here to log which character the trial card offered.
    if (isTryCharacterActive) {
      var customAttributes = new Dictionary<string, object> {
        { "CharacterShownID", shopItemCharacter.ShopItemID}
      };
      SingletonMonoBehaviour<AnalyticsManager>.Instance.LogFlowEvent("UI_Screen_TryCharacter", customAttributes);
    }
  }


  /// <summary>
  /// RestartGame runs before the headstart check, so its cleanup and analytics happen even when no
  /// headstart is used.
  /// </summary>
  private void Headstart_OnClick() {



    RestartGame();

    // With headstarts available the restart goes ahead only in the Result state, which keeps a
    // second tap from restarting twice; with none, a message blinks in the tap-to-fly label.
    if (SingletonMonoBehaviour<StatisticsManager>.Instance.Headstarts > 0) {
      if (SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState != GameState.Result) {
        return;
      }
      SingletonMonoBehaviour<HeadstartManager>.Instance.Init();
      SingletonMonoBehaviour<GameManager>.Instance.HeadRestart();
    }
    else {
      ShowMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey(HEADSTART_KEY));
    }
    // Refreshes the count afterwards, since HeadstartManager.Init may have used a headstart.
    UpdateHeadstartLabel(SingletonMonoBehaviour<StatisticsManager>.Instance.Headstarts);
  }

  /// <summary>
  /// The badge is hidden at zero, so only the label text changes for positive counts.
  /// </summary>
  public void UpdateHeadstartLabel(int headstartCount) {
    HeadstartAmount.SetActive(headstartCount > 0);
    headstartAmountLabel.text = headstartCount.ToString();
  }

  /// <summary>
  /// Blinks a message with zero-length fades: alpha is 1 at 0s, 0 at 0.2s, 1 at 0.3s, 0 at 0.5s and
  /// 1 at 0.6s, and the text is cleared at 1s. DOKill first drops any blink still running, so quick
  /// repeated taps start a fresh sequence instead of mixing two.
  /// </summary>
  private void ShowMessage(string message) {

    TapToFlyLabel.DOKill();
    TapToFlyLabel.text = message;

    TapToFlyLabel.DOFade(1, 0);
    TapToFlyLabel.DOFade(0, 0).SetDelay(0.2f);
    TapToFlyLabel.DOFade(1, 0).SetDelay(0.3f);
    TapToFlyLabel.DOFade(0, 0).SetDelay(0.5f);
    TapToFlyLabel.DOFade(1, 0).SetDelay(0.6f);
    TapToFlyLabel.DOFade(1, 0).SetDelay(1f).OnComplete(delegate {
      TapToFlyLabel.text = string.Empty;
    });
  }

  /// <summary>
  /// Claims the free chest, then plays the gift sequence with input off. The gift moves for 0.35s
  /// and scales for 0.35s. Counting from the end of the scale, the lid opens at 0.6s, the effect
  /// plays at 0.96s and the popup opens at 1.61s, about 2.3s after the tap. OpenFreeGiftPopup turns
  /// input back on.
  /// </summary>
  public void FreeGift_OnClick() {
    SingletonMonoBehaviour<AnalyticsManager>.Instance.LogFlowEvent("UI_Screen_Free_Gift", null);
    SingletonMonoBehaviour<ProposalManager>.Instance.PickupFreeChest(true);
    SingletonMonoBehaviour<UIManager>.Instance.SetInput(false);
    SingletonMonoBehaviour<StatisticsManager>.Instance.IsPopUpActive = 2;
    // The gift flies to this panel's position with depth set to 65.
    Vector3 giftPosition = Transform.position;
    giftPosition.z = 65.0f;
    GiftTransform.gameObject.SetActive(true);

    GiftTransform.DOMove(giftPosition, giftMoveDuration, false).OnComplete(delegate {
      GiftTransform.DOScale(70.0f, giftScaleDuration).OnComplete(delegate {
        SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, delegate {
          presentAnimator.SetBool(IS_OPEN_PRESENT_KEY, true);
          SingletonMonoBehaviour<SoundManager>.Instance.Play("gift", false);
        }, giftAnimationDelay);
        SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, openPresentEffect.Play, giftAnimationDelay + giftFXDelay);
        SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, OpenFreeGiftPopup, giftAnimationDelay + giftFXDelay + giftPopupDelay);
      });
    });
  }

  /// <summary>
  /// Replaces the first slot holding from with to and returns whether such a slot existed.
  /// selectedProposals must already be filled by ShowProposalResult.
  /// </summary>
  private bool UpdateSelectedProposal(ProposalMenuType from, ProposalMenuType to) {
    int index = selectedProposals.IndexOf(from);
    if (index >= 0) {
      selectedProposals[index] = to;
      return true;
    }

    return false;
  }

  /// <summary>
  /// Swaps the 3D gift for the popup and gives input back. When the popup closes, it registers the
  /// free chest notification and replaces the free gift card with the type ProposalManager picks
  /// for the middle row.
  /// </summary>
  private void OpenFreeGiftPopup() {
    SingletonMonoBehaviour<StatisticsManager>.Instance.IsPopUpActive = 3;
    FreeGiftPanelPopup freeGiftPopup = SingletonMonoBehaviour<UIManager>.Instance.OpenModal<FreeGiftPanelPopup>();
    GiftTransform.gameObject.SetActive(false);
    SingletonMonoBehaviour<UIManager>.Instance.SetInput(true);
    freeGiftPopup.OnPopupHide += delegate {
      SingletonMonoBehaviour<NotifyManager>.Instance.TryToRegisterForLocalNotifications();
      SingletonMonoBehaviour<NotifyManager>.Instance.RegisterFreeChestNotification();
      HideProposal(ProposalMenuType.FreeGift);
      ProposalMenuType type = SingletonMonoBehaviour<ProposalManager>.Instance.GetMiddleRowMenuType();

      SetProposalResult(type);
      // The 0.5s delay lets the free gift card's hide animation finish before the new card appears
      // in the same slot.
      SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, delegate {
        ShowProposal(type, 0.0f);
        // Updating the slot keeps the list in line with what is shown, so the timer handlers test
        // the new card.
        UpdateSelectedProposal(ProposalMenuType.FreeGift, type);
      }, 0.5f);
    };
  }

  /// <summary>
  /// Chooses one of three paths. With coins at or above the cost the roulette opens. With fewer
  /// coins, at least one chest opened and the free spin unused, a rewarded video is offered.
  /// Otherwise the shop opens. For example, with cost 100, coins 40 and no chest opened yet, the
  /// shop opens with IsOpenedCoinsNeeded set.
  /// </summary>
  public void Roulette_OnClick() {
    SetRouletteModel();
    SingletonMonoBehaviour<StatisticsManager>.Instance.IsPopUpActive = 4;
    if (SingletonMonoBehaviour<StatisticsManager>.Instance.Coins >= SingletonMonoBehaviour<StatisticsManager>.Instance.RouletteCost) {
      SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState = GameState.Roulette;
      SingletonMonoBehaviour<StatisticsManager>.Instance.OpenedChestsCount++;
    }
    else if (SingletonMonoBehaviour<StatisticsManager>.Instance.Coins < SingletonMonoBehaviour<StatisticsManager>.Instance.RouletteCost && SingletonMonoBehaviour<StatisticsManager>.Instance.OpenedChestsCount >= 1 && !SingletonMonoBehaviour<StatisticsManager>.Instance.IsfreeRouletteSpinned) {
      ShowFreeRouletteVideo();
    }
    else {
      SingletonMonoBehaviour<SoundManager>.Instance.Play("no_money", false);
      SingletonMonoBehaviour<UIManager>.Instance.CloseModal<DistancePanel>();
      SingletonMonoBehaviour<StatisticsManager>.Instance.IsOpenedCoinsNeeded = true;
      SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState = GameState.Shop;
    }
  }

  /// <summary>
  /// Uses the same condition as the video path of Roulette_OnClick, so the card shows FREE with a
  /// video icon exactly when a tap would offer the video.
  /// </summary>
  public void SetRouletteModel() {
    int coins = SingletonMonoBehaviour<StatisticsManager>.Instance.Coins;
    CostRouletteLabel.text = SingletonMonoBehaviour<StatisticsManager>.Instance.RouletteCost.ToString();
    Spintext.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey("ui.screen.result.proposal.roulette");

    if (coins < SingletonMonoBehaviour<StatisticsManager>.Instance.RouletteCost && SingletonMonoBehaviour<StatisticsManager>.Instance.OpenedChestsCount >= 1 && !SingletonMonoBehaviour<StatisticsManager>.Instance.IsfreeRouletteSpinned) {
      CostRouletteLabel.text = "FREE";
      videoWatchObject.SetActive(true);
      CandyCostImage.gameObject.SetActive(false);
    }
    else {
      videoWatchObject.SetActive(false);
      CandyCostImage.gameObject.SetActive(true);
    }
  }

  /// <summary>
  /// Removing before adding keeps a single subscription when the button is tapped again. Each path
  /// that shows no video removes both handlers at once, so a reward from another screen does not
  /// reach OnVideoEnded.
  /// </summary>
  private void ShowFreeRouletteVideo() {
    AdColony.Ads.OnRewardGranted -= OnVideoEndedEventhandler;
    IronSourceEvents.onRewardedVideoAdRewardedEvent -= IronSourceVideoHandler;
    AdColony.Ads.OnRewardGranted += OnVideoEndedEventhandler;
    IronSourceEvents.onRewardedVideoAdRewardedEvent += IronSourceVideoHandler;

    if (Application.internetReachability == NetworkReachability.NotReachable) {
      SingletonMonoBehaviour<UIManager>.Instance.OpenModal<GenericPanelPopup>().SetGenericPopup("ui.popup.nointernet.header", "ui.popup.nointernet.body", "ui.popup.nointernet.button", null);
      IronSourceEvents.onRewardedVideoAdRewardedEvent -= IronSourceVideoHandler;
      AdColony.Ads.OnRewardGranted -= OnVideoEndedEventhandler;
    }
    else if (MediationWrapper.IsVideoAvailable()) {
      afterVideoAction = AfterVideoAction.FreeSpin;
      MediationWrapper.ShowVideo();
      SingletonMonoBehaviour<StatisticsManager>.Instance.VideosWatched++;

      IronSourceEvents.onRewardedVideoAdRewardedEvent -= IronSourceVideoHandler;

    }
    else if (IronSource.Agent.isRewardedVideoAvailable()) {
      afterVideoAction = AfterVideoAction.FreeSpin;
      IronSource.Agent.showRewardedVideo();
      SingletonMonoBehaviour<StatisticsManager>.Instance.VideosWatched++;
    }
    else {
      GenericPanelPopup genericPopup = SingletonMonoBehaviour<UIManager>.Instance.OpenModal<GenericPanelPopup>();
      genericPopup.SetGenericPopup("ui.popup.noads.header", "ui.popup.noads.body", "ui.popup.noads.button", null);
      IronSourceEvents.onRewardedVideoAdRewardedEvent -= IronSourceVideoHandler;
      AdColony.Ads.OnRewardGranted -= OnVideoEndedEventhandler;
    }
  }


  /// <summary>
  /// Claims the completed mission and puts the top row card chosen by ProposalManager in its slot.
  /// The mission's experience is handed to UpdateCurrentExperience through points, so the level bar
  /// fills one point per frame instead of jumping.
  /// </summary>
  private void MissionClaim_OnClick() {
    SingletonMonoBehaviour<StatisticsManager>.Instance.IsPopUpActive = 1;
    int coins = SingletonMonoBehaviour<MissionManager>.Instance.CurrentMission.GetCoinReward();
    SingletonMonoBehaviour<MissionManager>.Instance.ClaimRewards();

    ProposalMenuType type = SingletonMonoBehaviour<ProposalManager>.Instance.GetTopRowMenuType(true);
    SetProposalResult(type);
    ShowProposal(type, 0.0f);
    UpdateSelectedProposal(ProposalMenuType.MissionClaim, type);

    var reward = SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey("missions.rewardsdesc");

    SetRouletteModel();


    Spintext.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey("ui.screen.result.proposal.roulette");

    points = SingletonMonoBehaviour<MissionManager>.Instance.expAmount;

    ShowSkipButton();
    // The claim card hides after 0.25s, after its replacement has been shown.
    SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, delegate {
      HideProposal(ProposalMenuType.MissionClaim);
    }, 0.25f);
    // Two seconds later the blocking overlay set by UpdateMissionAfterClaim is removed and the
    // back key works normally again.
    SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, delegate {
      secureScreen.gameObject.SetActive(false);
      SingletonMonoBehaviour<StatisticsManager>.Instance.IsPopUpActive = 0;
    }, 2f);
  }

  /// <summary>
  /// When the saved mission is complete, plays the claim sequence with input blocked. The card
  /// shows progress 0/N, punches at 0.7s, shows the real progress at 0.8s, pops to the completed
  /// text at 1.5s and claims at 2.0s. In the description, {0} is filled with current/total and {1}
  /// with the first objective's value.
  /// </summary>
  private void UpdateMissionAfterClaim() {
    mission = SingletonMonoBehaviour<MissionManager>.Instance.SavedMission;
    if (mission != null && mission.IsComplete) {
      secureScreen.gameObject.SetActive(true);
      var currentMissionProposal = GetProposal(ProposalMenuType.MissionClaim);
      sparks.gameObject.SetActive(true);
      var objectiveText = SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey(mission.Description);
      var newMissionName = string.Format(objectiveText, mission.GetObjectiveCurrentValue() + "/" + mission.GetObjectiveValue(), mission.Objectives[0].Value);
      var oldMissionName = String.Format(objectiveText, 0 + "/" + mission.GetObjectiveValue(), mission.Objectives[0].Value);

      currentMissionProposal.Label.text = oldMissionName;

      SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, delegate {

        currentMissionProposal.Label.rectTransform.DOPunchScale(new Vector3(0.3f, 0.3f, 0.3f), 0.2f, 10, 1);

        SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, delegate {
          currentMissionProposal.Label.text = newMissionName;
          AudioManager.PlayAudioWithKey("multiplier_coins");
        }, 0.1f);

      }, 0.7f);
      SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, delegate {
        // Finishes the earlier punch at once so the scale-up from zero starts from a known state.
        currentMissionProposal.Label.rectTransform.DOComplete(false);
        currentMissionProposal.Label.rectTransform.localScale = Vector3.zero;
        currentMissionProposal.Label.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey("missions.oncomplete");
        currentMissionProposal.Label.rectTransform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.2f).SetEase(Ease.InOutCubic).OnComplete(delegate {
          currentMissionProposal.Label.rectTransform.DOScale(1.0f, 0.01f);
        });
        if (SingletonMonoBehaviour<MissionManager>.Instance.SavedMission.IsComplete) {
          AudioManager.PlayAudioWithKey("coins_many");
          sparks.Play();
          WhiteFlash();
        }
      }, 1.5f);
      SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, delegate {
        MissionClaim_OnClick();
      }, 2.0f);
    }
  }

  /// <summary>
  /// A short flash: the dark overlay rises to 0.15 alpha and the white bars to full alpha in 0.03s,
  /// then fade out over 0.03s and 0.05s.
  /// </summary>
  private void WhiteFlash() {
    blackScreen.DOFade(0.15f, 0.03f).OnComplete(delegate {
      blackScreen.DOFade(0.0f, 0.03f);
    });
    whiteTop.DOFade(1f, 0.03f).OnComplete(delegate {
      whiteTop.DOFade(0.0f, 0.05f);
    });
    whitebot.DOFade(1f, 0.03f).OnComplete(delegate {
      whitebot.DOFade(0.0f, 0.05f);
    });
    whiteTopProgres.DOFade(1f, 0.03f).OnComplete(delegate {
      whiteTopProgres.DOFade(0.0f, 0.05f);
    });
    whitebotProgres.DOFade(1f, 0.03f).OnComplete(delegate {
      whitebotProgres.DOFade(0.0f, 0.05f);
    });
  }

  /// <summary>
  /// Waits half a second before the level-up popup so it opens after the experience and flash
  /// effects have started.
  /// </summary>
  private void OnLevelChangeAfterMission(int level) {
    SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, delegate {
      SingletonMonoBehaviour<UIManager>.Instance.OpenModal<LevelUpPopup>();
    }, 0.5f);
  }

  /// <summary>
  /// Moves one pending point into TotalExperience per frame, so a claim of 30 points takes 30
  /// frames. Once the level differs from the one captured in Init, the multiplier is recalculated.
  /// </summary>
  private void UpdateCurrentExperience() {
    if (points > 0) {
      SingletonMonoBehaviour<StatisticsManager>.Instance.TotalExperience++;
      points--;
      levelExperience = 36 + SingletonMonoBehaviour<StatisticsManager>.Instance.CurrentLevelFromTotalExperience * SingletonMonoBehaviour<StatisticsManager>.Instance.CurrentLevelFromTotalExperience;
      if (currentLevel != SingletonMonoBehaviour<StatisticsManager>.Instance.CurrentLevelFromTotalExperience) {
        SetLevelMultiplier();
      }
    }
  }

  /// <summary>
  /// The multiplier is 1 + 0.1 × (level − 1), clamped to 1 to 5. Level 5 gives 1.4, level 0 gives
  /// 0.9 raised to 1, and level 50 gives 5.9 lowered to 5.
  /// </summary>
  public void SetLevelMultiplier() {
    int level = SingletonMonoBehaviour<StatisticsManager>.Instance.CurrentLevelFromTotalExperience;
    float x2multiplier = 0.1f;
    SingletonMonoBehaviour<StatisticsManager>.Instance.LevelMultiplier = 1 + x2multiplier * (SingletonMonoBehaviour<StatisticsManager>.Instance.CurrentLevelFromTotalExperience - 1);

    SingletonMonoBehaviour<StatisticsManager>.Instance.LevelMultiplier = Mathf.Clamp(SingletonMonoBehaviour<StatisticsManager>.Instance.LevelMultiplier, 1.0f, 5.0f);
  }

  /// <summary>
  /// Same handler setup and fallback order as the free spin video. This flow also sets the
  /// analytics video type and records TryFree so OnVideoEnded switches to the trial character.
  /// </summary>
  private void TryFree_OnClick() {
    AdColony.Ads.OnRewardGranted -= OnVideoEndedEventhandler;
    IronSourceEvents.onRewardedVideoAdRewardedEvent -= IronSourceVideoHandler;
    AdColony.Ads.OnRewardGranted += OnVideoEndedEventhandler;
    IronSourceEvents.onRewardedVideoAdRewardedEvent += IronSourceVideoHandler;

    if (Application.internetReachability == NetworkReachability.NotReachable) {
      GenericPanelPopup genericPopup = SingletonMonoBehaviour<UIManager>.Instance.OpenModal<GenericPanelPopup>();
      genericPopup.SetGenericPopup("ui.popup.nointernet.header", "ui.popup.nointernet.body", "ui.popup.nointernet.button", null);
      IronSourceEvents.onRewardedVideoAdRewardedEvent -= IronSourceVideoHandler;
      AdColony.Ads.OnRewardGranted -= OnVideoEndedEventhandler;
    }
    else if (MediationWrapper.IsVideoAvailable()) {
      SingletonMonoBehaviour<AdvertisingManager>.Instance.AnalyticsVideoType = "video.freetry";
      MediationWrapper.ShowVideo();
      SingletonMonoBehaviour<AnalyticsManager>.Instance.LogFBEvent("VideoWatched", "TryCharacter");
      afterVideoAction = AfterVideoAction.TryFree;

    }
    else if (IronSource.Agent.isRewardedVideoAvailable()) {
      SingletonMonoBehaviour<AdvertisingManager>.Instance.AnalyticsVideoType = "video.freetry";
      IronSource.Agent.showRewardedVideo();
      afterVideoAction = AfterVideoAction.TryFree;
    }
    else {
      GenericPanelPopup genericPopup = SingletonMonoBehaviour<UIManager>.Instance.OpenModal<GenericPanelPopup>();
      genericPopup.SetGenericPopup("ui.popup.noads.header", "ui.popup.noads.body", "ui.popup.noads.button", null);
      IronSourceEvents.onRewardedVideoAdRewardedEvent -= IronSourceVideoHandler;
      AdColony.Ads.OnRewardGranted -= OnVideoEndedEventhandler;
    }
  }

  /// <summary>
  /// Subscribes to the purchase events of ProposalManager's trial character item, refreshes the
  /// price and starts the store purchase using the preview's product ID. The trial is marked used
  /// by setting finished matches to the maximum. Without a connection only the no-internet popup
  /// opens.
  /// </summary>
  private void BuyCharacter_OnClick() {

    if (Application.internetReachability == NetworkReachability.NotReachable) {
      SingletonMonoBehaviour<UIManager>.Instance.OpenModal<GenericPanelPopup>().SetGenericPopup("ui.popup.nointernet.header", "ui.popup.nointernet.body", "ui.popup.nointernet.button", null);
    }
    else {
      SingletonMonoBehaviour<ProposalManager>.Instance.TryCharacter.OnItemPurchased += Character_OnItemPurchased;
      SingletonMonoBehaviour<ProposalManager>.Instance.TryCharacter.OnItemPurchaseFailed += Character_OnItemPurchaseFailed;
      GetCharacterprice();

      SingletonMonoBehaviour<ShopManager>.Instance.BuyProductID(GetBuyableString());

      SingletonMonoBehaviour<StatisticsManager>.Instance.TryingMatchesFinished = SingletonMonoBehaviour<StatisticsManager>.Instance.MatchesForTryCharacter;
      SingletonMonoBehaviour<StatisticsManager>.Instance.IsTryCharacterActive = false;
      SingletonMonoBehaviour<UIManager>.Instance.CloseModal<FreeGiftPanelPopup>();


    }
    SingletonMonoBehaviour<StatisticsManager>.Instance.RouletteCost.ToString();

  }

  private void RateUs_OnClick() {
    SingletonMonoBehaviour<AnalyticsManager>.Instance.LogFlowEvent("UI_Screen_Rate", null);
    SingletonMonoBehaviour<RateMeManager>.Instance.RateAppAction();
  }

  /// <summary>
  /// Starts a Facebook login when the user is logged out.
  /// </summary>
  private void FacebookLeaderBoard() {
    if (!FB.IsLoggedIn) {
      SingletonMonoBehaviour<FBManager>.Instance.FBLogIn();
    }
    else {
    }
  }

  /// <summary>
  /// A score equal to the stored high score counts as a high score: with both at 120, the label
  /// reads as a high score. The share button appears only for high scores and only when COPPA
  /// behaviour is off.
  /// </summary>
  private void StatisticsManager_OnLastScoreChanged(int lastScore) {
    string text = lastScore.ToString();
    if (lastScore >= SingletonMonoBehaviour<StatisticsManager>.Instance.HighScore) {
      text = string.Format("{0}: {1}", SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey("ui.screen.result.highscore"), text);
      shareLink.gameObject.SetActive(!SingletonMonoBehaviour<COPPAManager>.Instance.IsCoppaBehaviour);
    }
    else {
      text = string.Format("{0}: {1}", SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey("ui.screen.result.score"), text);
      shareLink.gameObject.SetActive(false);
    }
    ScoreLabel.text = text;
  }

  /// <summary>
  /// Shows the chosen cards 0.1s apart, so three cards appear at 0s, 0.1s and 0.2s. The list is
  /// fetched again after a popup, after tap-to-start or when there is none yet; otherwise the
  /// previous list is reused with its swapped slots. Each first-time effect flag is cleared on its
  /// first use, so each effect plays at most once per call.
  /// </summary>
  public void ShowProposalResult() {
    OnlyTextLabel.gameObject.SetActive(false);
    SingletonMonoBehaviour<ChunkCleaner>.Instance.Clean();
    if (SingletonMonoBehaviour<GameManager>.Instance.PreviousGameState == GameState.Popup || selectedProposals == null || SingletonMonoBehaviour<GameManager>.Instance.PreviousGameState == GameState.TapToStart) {
      selectedProposals = SingletonMonoBehaviour<ProposalManager>.Instance.GetSelectedMenuTypes();
    }

    float delay = 0.0f;

    // Cleared before the loop because SetProposalResult sets it again only when a character card
    // is among the chosen types.
    SingletonMonoBehaviour<StatisticsManager>.Instance.IsTryCharacterActive = false;

    foreach (ProposalMenuType type in selectedProposals) {
      ShowProposal(type, delay);
      delay += 0.1f;
      if (SingletonMonoBehaviour<ProposalManager>.Instance.IsRouletteFirstTime) {
        SingletonMonoBehaviour<ProposalManager>.Instance.IsRouletteFirstTime = false;
        FirstTimeRoulette(0.8f);
      }
      if (SingletonMonoBehaviour<ProposalManager>.Instance.ActiveFreeGiftEffects) {
        SingletonMonoBehaviour<ProposalManager>.Instance.ActiveFreeGiftEffects = false;
        FirstTimeFreeGift(0.8f);
      }

      SetProposalResult(type);
    }
  }

  /// <summary>
  /// After the given delay, flashes the roulette card's white bars, plays sparks and a sound and
  /// punches the spin text to draw attention to a newly unlocked roulette.
  /// </summary>
  private void FirstTimeRoulette(float delay) {

    SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, delegate {

      blackScreen.DOFade(0.15f, 0.03f).OnComplete(delegate {
        blackScreen.DOFade(0.0f, 0.03f);
      });
      whiteTopRoulette.DOFade(1f, 0.03f).OnComplete(delegate {
        whiteTopRoulette.DOFade(0.0f, 0.05f);
      });
      whiteBotRoulette.DOFade(1f, 0.03f).OnComplete(delegate {
        whiteBotRoulette.DOFade(0.0f, 0.05f);
      });
      AudioManager.PlayAudioWithKey("get_character_common");
      fisrtTimeSparksRoulette.Play();
      Spintext.rectTransform.DOPunchScale(new Vector3(1.0f, 1.0f, 1.0f), 0.3f, 10, 1);
    }, delay);

  }
  /// <summary>
  /// Same first-time highlight as FirstTimeRoulette, aimed at the free gift card and its label.
  /// </summary>
  private void FirstTimeFreeGift(float delay) {

    SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, delegate {
      blackScreen.DOFade(0.15f, 0.03f).OnComplete(delegate {
        blackScreen.DOFade(0.0f, 0.03f);
      });
      whiteTopFreeGift.DOFade(1f, 0.03f).OnComplete(delegate {
        whiteTopFreeGift.DOFade(0.0f, 0.05f);
      });
      whiteBotFreeGift.DOFade(1f, 0.03f).OnComplete(delegate {
        whiteBotFreeGift.DOFade(0.0f, 0.05f);
      });
      firstTimeSparksFreeGift.Play();
      AudioManager.PlayAudioWithKey("get_character_common");
      freelabel.rectTransform.DOPunchScale(new Vector3(0.5f, 0.5f, 0.5f), 0.3f, 10, 1);
    }, delay);
  }

  /// <summary>
  /// The skip button appears only after the number of checked missions passes the onboarding count.
  /// The first call places the mission label for the current layout, at y = 11 without the skip
  /// button or at 0 with it. Later calls with the button visible shift it left to x = -108 to make
  /// room.
  /// </summary>
  private void ShowSkipButton() {
    if (SingletonMonoBehaviour<StatisticsManager>.Instance.CheckMissionCount <= SingletonMonoBehaviour<StatisticsManager>.Instance.OnboardingCount) {
      SkipButton.SetActive(false);
      if (!missionTransModified) {
        Missionlabel.anchoredPosition = new Vector3(0, 11);
        missionTransModified = true;
      }
    }
    else {
      SkipButton.SetActive(true);
      if (!missionTransModified) {
        Missionlabel.anchoredPosition = new Vector3(0, 0);
        missionTransModified = true;
      }
      else {
        Missionlabel.anchoredPosition = new Vector3(-108, 0);
      }
    }
  }

  /// <summary>
  /// Fills in the card for one type. Free gift timer and next mission cards get their labels at
  /// once from the current timer values instead of waiting for the next tick. Character cards build
  /// the 3D preview. Every call ends by refreshing the roulette card.
  /// </summary>
  private void SetProposalResult(ProposalMenuType type) {

    if (type == ProposalMenuType.FreeGiftTimer) {
      int freeChestTime = (int)SingletonMonoBehaviour<ProposalManager>.Instance.FreeChestTimer.TimerInSeconds;
      FreeChestTimer_OnTimerChanged(freeChestTime);
    }

    if (type == ProposalMenuType.BuyTriedCharacter || type == ProposalMenuType.TryForFree) {
      SingletonMonoBehaviour<StatisticsManager>.Instance.IsTryCharacterActive = true;
      InitializeLayouterWithCharacter(type);
    }
    if (type == ProposalMenuType.MissionClaim) {
      Proposal closestMission = GetProposal(ProposalMenuType.MissionClaim);
      Mission completedMission = SingletonMonoBehaviour<MissionManager>.Instance.CurrentMission;
    }
    else if (type == ProposalMenuType.MissionProgress) {
      SetMissionProgressProposal();
    }
    else if (type == ProposalMenuType.MissionNextTimer) {
      SetMissionTimerProposal();
    }
    if (type == ProposalMenuType.FaceBook) {
    }
    if (type == ProposalMenuType.RouletteSpin) {
    }
    if (type == ProposalMenuType.FreeGift) {

    }

    CostRouletteLabel.text = SingletonMonoBehaviour<StatisticsManager>.Instance.RouletteCost.ToString();

    SetRouletteModel();

    Spintext.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey("ui.screen.result.proposal.roulette");
  }


  /// <summary>
  /// Writes the current mission's progress into its card. The first time it is shown, with fewer
  /// than 3 sessions and at least one game played, a NEW MISSION label plays. The real label starts
  /// off screen at x = 600, the flash comes at 0.5s, the new label slides away at 1.1s and the
  /// mission label slides in at 1.4s, when input returns. FirstMissionDisplayed is set right away,
  /// so the intro plays once.
  /// </summary>
  public void SetMissionProgressProposal() {

    Proposal proposal = GetProposal(ProposalMenuType.MissionProgress);



    if (SingletonMonoBehaviour<StatisticsManager>.Instance.TotalSessionCount < 3 && !SingletonMonoBehaviour<StatisticsManager>.Instance.FirstMissionDisplayed && SingletonMonoBehaviour<StatisticsManager>.Instance.GamesCount >= 1) {
      secureScreen.gameObject.SetActive(true);
      mission = SingletonMonoBehaviour<MissionManager>.Instance.CurrentMission;
      newMissionlabel.gameObject.SetActive(true);
      Missionlabel.anchoredPosition = new Vector3(600, 0);
      SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, delegate {
        newMissionlabel.rectTransform.DOPunchScale(new Vector3(1f, 1f, 1f), 0.3f, 10, 1);
        AudioManager.PlayAudioWithKey("start_round");
        sparks.Play();
        WhiteFlash();
        SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, delegate {
          newMissionlabel.rectTransform.DOAnchorPos(new Vector2(-1000, 0), 0.3f, false);
        }, 0.6f);

        SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, delegate {
          Missionlabel.DOAnchorPos(new Vector2(0, 0), 0.3f, false);
          secureScreen.gameObject.SetActive(false);
        }, 0.9f);
      }, 0.5f);
      SingletonMonoBehaviour<StatisticsManager>.Instance.FirstMissionDisplayed = true;
    }
    else {
      mission = SingletonMonoBehaviour<MissionManager>.Instance.CurrentMission;
      newMissionlabel.gameObject.SetActive(false);
    }

    proposal.animationType = Proposal.AnimationType.Slide;
    var objectiveText = SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey(mission.Description);
    // Mission 29 uses a fixed localisation key in place of the description key. Both branches fill
    // {0} with current/total, such as "3/10", and {1} with the first objective's value.
    if (mission.ID == 29) {
      objectiveText = SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey("missions.collect.shields");
      objectiveText = String.Format(objectiveText, mission.GetObjectiveCurrentValue() + "/" + mission.GetObjectiveValue(), mission.Objectives[0].Value);
      proposal.Label.text = CheckCharacterName(objectiveText);
    }
    else {
      objectiveText = String.Format(objectiveText, mission.GetObjectiveCurrentValue() + "/" + mission.GetObjectiveValue(), mission.Objectives[0].Value);
      proposal.Label.text = CheckCharacterName(objectiveText);
    }
    mission.HasBeenShowed = true;
    SetPrice();
  }

  /// <summary>
  /// Appends a character name only for the first objective that requires a specific character;
  /// other missions come back unchanged.
  /// </summary>
  private string CheckCharacterName(string reference) {

    foreach (Condition objective in SingletonMonoBehaviour<MissionManager>.Instance.CurrentMission.Objectives) {
      if (objective.Property == Condition.PropertyType.SpecificCharacter) {
        reference = appendCharacterName(reference, objective);
        break;
      }
    }
    return reference;
  }

  /// <summary>
  /// At onboarding step 7 a fixed name is used. Otherwise the name is looked up among bought
  /// characters by the objective's value, so that character must be owned, or Find returns null.
  /// </summary>
  private string appendCharacterName(string reference, Condition objective) {

    if (SingletonMonoBehaviour<StatisticsManager>.Instance.OnboardingCount == 7) {
      return (reference + " WITH " + "SMELLY CAT");
    }

    return reference + " WITH " + SingletonMonoBehaviour<ShopManager>.Instance.BoughtCharacters.Find(item => item.ID == objective.Value).LocalizedName.ToUpperInvariant();
  }

  private void SetMissionTimerProposal() {
    int missionTime = (int)SingletonMonoBehaviour<ProposalManager>.Instance.NextMissionTimer.TimerInSeconds;
    NextMissionTimer_OnTimerChanged(missionTime);
  }

  /// <summary>
  /// Missing cards are ignored here and in HideProposal, unlike the direct GetProposal calls in
  /// Initialize.
  /// </summary>
  public void ShowProposal(ProposalMenuType type, float delay = 0.0f) {
    Proposal proposal = GetProposal(type);
    if (proposal != null) {
      proposal.Show(delay);
    }
  }

  public void HideProposal(ProposalMenuType type) {
    Proposal proposal = GetProposal(type);
    if (proposal != null) {
      proposal.AnimatedHide();
    }
  }

  /// <summary>
  /// Hides every card without animation, for a clean start on each Init.
  /// </summary>
  private void HideProposals() {
    foreach (Proposal proposal in proposals) {
      proposal.Hide();
    }
  }

  /// <summary>
  /// Returns the first card whose Type matches, or null when none does.
  /// </summary>
  private Proposal GetProposal(ProposalMenuType type) {
    return proposals.FirstOrDefault(t => t.Type == type);
  }

  /// <summary>
  /// Grants coins for the watched ad, then after 0.5s shows the completed card with the amount and
  /// puts it in the ad card's slot. The roulette card is refreshed again then, since the coin total
  /// may now reach the spin cost.
  /// </summary>
  private void OnAdToCoin() {
    SingletonMonoBehaviour<StatisticsManager>.Instance.IsPopUpActive = 2;
    SingletonMonoBehaviour<AnalyticsManager>.Instance.LogFlowEvent("UI_Screen_AdToCoins", null);
    int reward = SingletonMonoBehaviour<StatisticsManager>.Instance.RewardAdToCoin();
    SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, delegate {
      Proposal proposal = GetProposal(ProposalMenuType.AdToCoinsComplete);
      proposal.Label.text = reward.ToString();
      proposal.Show(0f);
      UpdateSelectedProposal(ProposalMenuType.AdToCoins, ProposalMenuType.AdToCoinsComplete);
      SetRouletteModel();
    }, 0.5f);

    CostRouletteLabel.text = SingletonMonoBehaviour<StatisticsManager>.Instance.RouletteCost.ToString();
    Spintext.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey("ui.screen.result.proposal.roulette");

  }



  /// <summary>
  /// Updates the free gift countdown label each tick. At zero, if the timer card is in the current
  /// slots, at least one game has been played and an unowned character remains, the timer card
  /// hides and the free gift card shows 0.5s later. selectedProposals must be filled for the zero
  /// check.
  /// </summary>
  private void FreeChestTimer_OnTimerChanged(int time) {
    int hours = time / 60 / 60;
    int minutes = (time - hours * 60) / 60;
    int seconds = time - hours * 60 * 60 - minutes * 60;
    TimeSpan format = new TimeSpan(hours, minutes, seconds);

    FreeGiftTimerLabel.text = String.Format("{0:hh\\:mm\\:ss}", format);

    if (hours + minutes + seconds == 0 && selectedProposals.Contains(ProposalMenuType.FreeGiftTimer) && SingletonMonoBehaviour<StatisticsManager>.Instance.GamesCount > 0 && SingletonMonoBehaviour<ShopManager>.Instance.NoBoughtCharacters.Count > 0) {
      HideProposal(ProposalMenuType.FreeGiftTimer);
      SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, delegate {
        ShowProposal(ProposalMenuType.FreeGift, 0.0f);
      }, 0.5f);
    }
  }

  /// <summary>
  /// Updates the next mission countdown. At zero the timer card hides, the slot becomes
  /// MissionProgress, and 0.5s later the progress card shows and is filled with the new mission.
  /// </summary>
  private void NextMissionTimer_OnTimerChanged(int time) {
    int hours = time / 60 / 60;
    int minutes = (time - hours * 60) / 60;
    int seconds = time - hours * 60 * 60 - minutes * 60;
    TimeSpan format = new TimeSpan(hours, minutes, seconds);
    NextMissionTimerLabel.text = String.Format("{0:hh\\:mm\\:ss}", format);

    if (hours + minutes + seconds == 0 && selectedProposals.Contains(ProposalMenuType.MissionNextTimer)) {
      HideProposal(ProposalMenuType.MissionNextTimer);
      UpdateSelectedProposal(ProposalMenuType.MissionNextTimer, ProposalMenuType.MissionProgress);
      SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, delegate {
        ShowProposal(ProposalMenuType.MissionProgress, 0.0f);
        SetProposalResult(ProposalMenuType.MissionProgress);
      }, 0.5f);
    }
  }

  /// <summary>
  /// Builds the 3D preview for a trial or buy card and is called only for those two types. Any
  /// earlier preview is destroyed first, so only one exists. For the buy card, each visit counts
  /// toward MatchesForTryCharacter: with a limit of 3, visits one and two show the buy-now text and
  /// visit three shows the last-chance text and resets the trial counters to 0.
  /// </summary>
  private void InitializeLayouterWithCharacter(ProposalMenuType type) {
    RectTransform characterholder = null;
    isLastChance = false;
    if (shopItemCharacter != null) {
      Destroy(shopItemCharacter.gameObject);
    }

    switch (type) {
      case ProposalMenuType.BuyTriedCharacter:
        characterholder = BuyCharacterHolder;
        shopItemCharacter = Instantiate(SingletonMonoBehaviour<ProposalManager>.Instance.TryCharacter);
        string key = null;

        SingletonMonoBehaviour<StatisticsManager>.Instance.TryTimesThroughResultPanel++;
        if (SingletonMonoBehaviour<StatisticsManager>.Instance.TryTimesThroughResultPanel >= SingletonMonoBehaviour<StatisticsManager>.Instance.MatchesForTryCharacter) {
          key = LAST_CHANCE_KEY;
          SingletonMonoBehaviour<StatisticsManager>.Instance.IsTryingCharacter = false;
          SingletonMonoBehaviour<StatisticsManager>.Instance.TryingMatchesFinished = 0;
          SingletonMonoBehaviour<StatisticsManager>.Instance.TryTimesThroughResultPanel = 0;

          isLastChance = true;
        }
        else {

          key = BUY_NOW_KEY;
        }
        // The text gets the online bonus amount through its format placeholder.
        GetProposal(ProposalMenuType.BuyTriedCharacter).Label.text = string.Format(LocalisationManager.LocalizedStringOrSource(key), OnlineSettingsManager.Settings.CandyBonusCharacterPurchase);

        break;
      case ProposalMenuType.TryForFree:
        characterholder = TryCharacterHolder;
        shopItemCharacter = Instantiate(SingletonMonoBehaviour<ProposalManager>.Instance.TryCharacter);

        tryForFreeLabel.text = (SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey("ui.screen.result.proposal.tryforfree") + " " + shopItemCharacter.LocalizedName);
        // Records today's date as the last trial offer, which ProposalManager can use to space out
        // offers.
        SingletonMonoBehaviour<ProposalManager>.Instance.LastTryCharacter = SingletonMonoBehaviour<GameManager>.Instance.Date;
        break;
    }
    Transform characterTransform = shopItemCharacter.transform;
    characterTransform.parent = characterholder;
    // Scale 90 fits the character model to the UI holder; some characters need a different angle,
    // which NeedsSpecialRotation decides.
    characterTransform.localScale = new Vector3(90, 90, 90);
    characterTransform.localPosition = new Vector3(0, 0, 0);
    characterTransform.localEulerAngles = shopItemCharacter.NeedsSpecialRotation() ? new Vector3(0f, -30f, 35f) : new Vector3(5f, 35f, 10f);

    // Particle effects on the model are turned off for the preview; the skin component then
    // switches on its GUI variants.
    ParticleSystem[] effects = shopItemCharacter.GetComponentsInChildren<ParticleSystem>();
    foreach (var effect in effects) {
      effect.gameObject.SetActive(false);
    }

    SkinComponent sc = shopItemCharacter.SkinComponent;
    if (sc != null) {
      sc.SwitchEffectsGUI(true);
      sc.SkullSwitchEffectsGUI(true);
      sc.PopCornSwitchEffectGUI(true);
    }
    GetCharacterprice();
  }

  /// <summary>
  /// AdColony reward callback: a success grants the pending reward, and a failure returns the game
  /// to the Result state.
  /// </summary>
  private void OnVideoEndedEventhandler(string zoneId, bool success, string name, int amount) {
    if (success) {
      OnVideoEnded();
    }
    else {
      AdColony.Ads.OnRewardGranted -= OnVideoEndedEventhandler;
      SingletonMonoBehaviour<GameManager>.Instance.CurrentGameState = GameState.Result;
    }
    AdColony.Ads.OnRewardGranted -= OnVideoEndedEventhandler;
  }

  /// <summary>
  /// Applies the reward recorded in afterVideoAction. TryFree starts a trial by destroying the
  /// current character and restarting with the trial one. FreeSpin opens the roulette in free mode
  /// and marks the free spin as not yet spun with a fresh video timer. The action then goes back to
  /// None and both handlers are removed, so a later video from another screen does not repeat the
  /// reward.
  /// </summary>
  void OnVideoEnded() {
    switch (afterVideoAction) {
      case AfterVideoAction.TryFree:
        SingletonMonoBehaviour<StatisticsManager>.Instance.IsTryCharacterBeingUsed = true;
        SingletonMonoBehaviour<StatisticsManager>.Instance.IsTryingCharacter = true;
        SingletonMonoBehaviour<StatisticsManager>.Instance.TryCharacterHighScore = 0;
        Destroy(SingletonMonoBehaviour<LevelManager>.Instance.Character.gameObject);
        SingletonMonoBehaviour<GameManager>.Instance.RestartGame();
        break;

      case AfterVideoAction.AdToCoin:
        OnAdToCoin();
        break;
      case AfterVideoAction.None:
        break;
      case AfterVideoAction.FreeSpin:
        SingletonMonoBehaviour<UIManager>.Instance.GetModal<RoulettePanelPopup>().ShowFree();
        rouletteCostObject.SetActive(true);
        videoWatchObject.SetActive(false);
        SingletonMonoBehaviour<StatisticsManager>.Instance.ResetFreeSpinVideoTimer();
        SingletonMonoBehaviour<StatisticsManager>.Instance.IsfreeRouletteSpinned = false;
        break;
      default:
        break;
    }
    afterVideoAction = AfterVideoAction.None;

    AdColony.Ads.OnRewardGranted -= OnVideoEndedEventhandler;
    IronSourceEvents.onRewardedVideoAdRewardedEvent -= IronSourceVideoHandler;
  }

  /// <summary>
  /// The IronSource reward event carries no success flag, so any reward from it is treated as a
  /// completed video.
  /// </summary>
  private void IronSourceVideoHandler(IronSourcePlacement ssp) {
    OnVideoEnded();
  }

  private void OnVideoError(string error) {
    SingletonMonoBehaviour<GameManager>.Instance.RestartGame();
  }

  /// <summary>
  /// Completes a bought trial character. The trial is released, the character is opened and
  /// selected, both purchase handlers are removed so a later purchase does not run this twice, and
  /// the trial counters are cleared. After 0.1s the start-panel restart runs. The first and second
  /// bought characters each send their own analytics event.
  /// </summary>
  public void Character_OnItemPurchased(ShopItem shopItem) {
    SingletonMonoBehaviour<ProposalManager>.Instance.ReleaseTryCharacter();
    ShopItemCharacter character = (ShopItemCharacter)shopItem;
    character.OpenCharacter();
    SingletonMonoBehaviour<StatisticsManager>.Instance.LastCharacterID = (int)character.CharacterType;
    shopItem.OnItemPurchased -= Character_OnItemPurchased;
    shopItem.OnItemPurchaseFailed -= Character_OnItemPurchaseFailed;

    SingletonMonoBehaviour<StatisticsManager>.Instance.TryingMatchesFinished = 0;
    SingletonMonoBehaviour<StatisticsManager>.Instance.IsTryingCharacter = false;

    AudioManager.PlayAudioWithKey("get_character_rare");

    int rewardAmmount = 0;
    if (rewardAmmount > 0) {
      StatisticsManager instance = SingletonMonoBehaviour<StatisticsManager>.Instance;

      // When the user buys a character with a bonus, we want to show an animation where those coins fly off from the character button.
      instance.IsSilentCoinsChangeForTransaction = true;
      instance.Coins += rewardAmmount;
    }

    SingletonMonoBehaviour<Scheduler>.Instance.CallMethodWithDelay(this, delegate {
      StartPanel_OnClick();
    }, 0.1f);

    SingletonMonoBehaviour<GameCenterManager>.Instance.ReportCharactersCount(SingletonMonoBehaviour<ShopManager>.Instance.BoughtCharacters.Count);

    StatisticsManager instance2 = SingletonMonoBehaviour<StatisticsManager>.Instance;
    var tmp = instance2.CharactersBoughtOnBucks;
    string charbuyOfferEvent = (tmp == 1) ? "charbuy.first"
      : (tmp == 2) ? "charbuy.second"
        : (null);
    if (charbuyOfferEvent != null) {
      Analytics.CustomEvent(charbuyOfferEvent, new Dictionary<string, object>
    {
        { "SumCharsOpened", SingletonMonoBehaviour<ShopManager>.Instance.BoughtCharacters.Count },
        { "SumMinutesInGame", instance2.TotalGameTime.TotalMinutes },
    });
    }

    string who = System.Enum.GetName(typeof(CharacterType), character.CharacterType);
    if (rewardAmmount > 0) {
      Analytics.CustomEvent("charbuy.offer.name." + who, new Dictionary<string, object>
    {
        { "SumMinutesInGame", instance2.TotalGameTime.TotalMinutes },
        { "BestScore", instance2.HighScore },
    });
    }

    var customAttributes = new Dictionary<string, object> {
        { "CharacterShownID", shopItemCharacter.ShopItemID},
        { "CharacterChosenID", shopItemCharacter.ShopItemID }
    };
    SingletonMonoBehaviour<AnalyticsManager>.Instance.LogFlowEvent("UI_Screen_TryCharacter", customAttributes);
  }

  /// <summary>
  /// Removes both handlers so the next purchase attempt does not subscribe a second copy.
  /// </summary>
  private void Character_OnItemPurchaseFailed(ShopItem shopItem) {
    shopItem.OnItemPurchased -= Character_OnItemPurchased;
    shopItem.OnItemPurchaseFailed -= Character_OnItemPurchaseFailed;
  }

  /// <summary>
  /// Both the initial picture and the share image are written to this one file in the temporary
  /// cache folder.
  /// </summary>
  public static string ScreenShotName() {
    return string.Format("{0}/ScreenShot.png", Application.temporaryCachePath);
  }

  /// <summary>
  /// Writes the serialized share image to the cache when the panel is first set up.
  /// </summary>
  private void SavePicure() {
    imageData = imageShared.EncodeToPNG();
    fileName = ScreenShotName();
    System.IO.File.WriteAllBytes(fileName, imageData);
  }

  /// <summary>
  /// Encodes the high score share image, overwrites the cached file and passes the localised share
  /// text with the high score, plus the PNG bytes, to the Android sharing plugin method.
  /// </summary>
  public void ShareButton_OnClick() {
    byte[] imageBytes = newImageShare.EncodeToPNG();
    string imagePath = ScreenShotName();
    string highScoreString = "High Score";
    System.IO.File.WriteAllBytes(imagePath, imageBytes);
    var score = SingletonMonoBehaviour<StatisticsManager>.Instance.HighScore;
    var ems = LocalisationManager.LocalizedStringOrSource(SHARE_POSTFIX_KEY) + " " + score.ToString() + "?";
    var escapedlink = Uri.EscapeDataString("https://itunes.apple.com/us/app/smelly-copter/idYOUR_APP_ID?ls=1&mt=8");
    string shareString = LocalisationManager.LocalizedStringOrSource(SHARE_POSTFIX_KEY) + " " + score.ToString();

    AndroidPlugin.Instance.CallStatic(SHARING_MANAGER, SHARING_IMAGE, shareString, imageBytes);
  }
}
