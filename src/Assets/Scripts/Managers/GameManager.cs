using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Drives the game flow: the game states and the screen each one shows, the run (start, input, physics,
/// distance, death, Save Me, result, restarts), pause and the tutorial hints.
/// </summary>
public class GameManager : SingletonMonoBehaviour<GameManager>
{
    #region Serialized Fields

    /// <summary>
    /// Directional light of the game level (turned by the environment skins)
    /// </summary>
    [SerializeField]
    private Light directionalLightInGame;

    /// <summary>
    /// Seconds of flight (at normal speed) per distance unit
    /// </summary>
    [SerializeField]
    private float scoreUpdateDelay = 0.1f;

    /// <summary>
    /// Seconds between the character's death (camera shake) and the Save Me popup
    /// </summary>
    [SerializeField]
    private float saveMeDelay = 1f;

    #endregion Serialized Fields

    #region Events

    /// <summary>
    /// Raised with the previous and the new state on every state change
    /// </summary>
    public static event Action<GameState, GameState> OnGameStateChanged;

    /// <summary>
    /// Raised every frame
    /// </summary>
    public static event Action OnUpdate;

    /// <summary>
    /// Raised when the game gets paused (true) or goes on (false)
    /// </summary>
    public static event Action<bool> OnGamePause;

    #endregion Events

    #region Fields

    /// <summary>
    /// The scene loads paused until Start opens the start screen
    /// </summary>
    private GameState currentGameState = GameState.Pause;

    private TutorialManager tutorial;

    /// <summary>
    /// Pending timed step of the flow and the time left before it runs
    /// </summary>
    private Action gameStateTask;
    private float gameStateTaskTimeLeft;

    /// <summary>
    /// Flight time accumulated towards the next distance unit
    /// </summary>
    private float distanceTimer;

    private bool isCharacterAlive;

    /// <summary>
    /// The current run has been counted in the games count (a revived run counts once)
    /// </summary>
    private bool isRunCounted;

    private bool isTapToStartScreenExist = true;

    private bool isVideoPlaying;

    /// <summary>
    /// A run has ended whose daily challenge progress is checked when its result shows
    /// </summary>
    private bool isDailyChallengeToCheck;

    #endregion Fields

    #region Properties

    /// <summary>
    /// Current date
    /// </summary>
    public DateTime Date
    {
        get { return DateTime.Now; }
    }

    public Light DirectionalLight_INGAME
    {
        get { return directionalLightInGame; }
    }

    /// <summary>
    /// Seconds of flight at normal speed per distance unit
    /// </summary>
    public float ScoreUpdateDelay
    {
        get { return scoreUpdateDelay; }
    }

    public TutorialManager Tutorial
    {
        get
        {
            if (tutorial == null)
            {
                tutorial = new TutorialManager(Tutorial_OnShownChanged);
            }

            return tutorial;
        }
    }

    public GameState PreviousGameState { get; private set; }

    /// <summary>
    /// Current state; setting it opens the screen of the state and raises OnGameStateChanged (also for the same state).
    /// </summary>
    public GameState CurrentGameState
    {
        get { return currentGameState; }
        set { ChangeGameState(value); }
    }

    /// <summary>
    /// True while a run is being flown
    /// </summary>
    public bool IsGameRunning
    {
        get { return currentGameState == GameState.Game; }
    }

    /// <summary>
    /// True while the level stands still: paused, Save Me, or a tutorial hint on screen
    /// </summary>
    public bool IsGamePaused
    {
        get
        {
            return currentGameState == GameState.Pause || currentGameState == GameState.Popup ||
                   (tutorial != null && tutorial.IsShown);
        }
    }

    /// <summary>
    /// True from the start screen until the run starts
    /// </summary>
    public bool IsTapToStartScreenExist
    {
        get { return isTapToStartScreenExist; }
    }

    /// <summary>
    /// True after a revive until the run goes on
    /// </summary>
    public bool IsFromSaveMe { get; set; }

    #endregion Properties

    #region Unity Methods

    private void OnEnable()
    {
        StartPanel.OnScreenTapped += StartPanel_OnScreenTapped;
        Character.OnTriggerBlock += Character_OnTriggerBlock;
        StatisticsManager.OnLevelChanged += StatisticsManager_OnLevelChanged;
    }

    private void OnDisable()
    {
        StartPanel.OnScreenTapped -= StartPanel_OnScreenTapped;
        Character.OnTriggerBlock -= Character_OnTriggerBlock;
        StatisticsManager.OnLevelChanged -= StatisticsManager_OnLevelChanged;
    }

    private IEnumerator Start()
    {
        // every manager has started and the settings are known: the COPPA threshold, then the start screen
        yield return null;
        SingletonMonoBehaviour<COPPAManager>.Instance.BuildCoppaDictionary();
        // the daily challenge: the saved one, or a new one drawn when none is saved or the saved one is over a day old
        SingletonMonoBehaviour<DailyChallengeManager>.Instance.Initialize();
        // a session at each start, and one towards the Facebook incentive at each start after the onboarding
        StatisticsManager statisticsManager = SingletonMonoBehaviour<StatisticsManager>.Instance;
        statisticsManager.TotalSessionCount++;
        UpdateFirstFlowCompleted();
        if (statisticsManager.IsFirstFlowCompleted)
        {
            statisticsManager.FBSessionAppereance++;
        }
        // the reward toast listens to the statistics from the start
        SingletonMonoBehaviour<UIManager>.Instance.GetOverlay<RewardPanel>();
        CurrentGameState = GameState.TapToStart;
        // the first character flies in and hovers on the start screen
        SingletonMonoBehaviour<LevelManager>.Instance.CreateCharacter();
    }

    private void Update()
    {
        if (OnUpdate != null)
        {
            OnUpdate();
        }

        UpdateGameStateTask();

        if (!IsGamePaused)
        {
            SingletonMonoBehaviour<LevelManager>.Instance.Level.GenerateCells(Time.deltaTime);
        }

        if (currentGameState == GameState.Game)
        {
            UpdateInput();
            UpdateDistance();
        }
        else if (currentGameState == GameState.Pause && IsFromSaveMe && Input.GetMouseButtonDown(0))
        {
            // after a revive the next tap goes on with the run
            CurrentGameState = GameState.Game;
        }
    }

    private void FixedUpdate()
    {
        if (currentGameState != GameState.Game || IsGamePaused || !isCharacterAlive)
        {
            return;
        }

        Character character = SingletonMonoBehaviour<LevelManager>.Instance.Character;
        if (character != null)
        {
            character.UpdateFlyUp(Time.fixedDeltaTime);
            character.UpdatePhysics(Time.fixedDeltaTime);
        }
    }

    private void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            if (!isVideoPlaying && currentGameState == GameState.Game && !IsGamePaused && isCharacterAlive)
            {
                Character character = SingletonMonoBehaviour<LevelManager>.Instance.Character;
                if (character != null)
                {
                    character.SetDeathColliderEnabled(false);
                }

                CurrentGameState = GameState.Pause;
            }
        }
        else
        {
            isVideoPlaying = false;
        }
    }

    #endregion Unity Methods

    #region Public Methods

    /// <summary>
    /// Revive: a new character, the level restarted from the start chunks, paused until the next tap.
    /// </summary>
    public void SaveGame()
    {
        IsFromSaveMe = true;
        CurrentGameState = GameState.Pause;

        Character character = SingletonMonoBehaviour<LevelManager>.Instance.CreateCharacter();
        character.IsEnableInputAndPhisics = true;
        isCharacterAlive = true;
    }

    /// <summary>
    /// Play again from the result screen: a new run starts at once.
    /// </summary>
    public void RestartFromResult()
    {
        ResetLevelForRun();
        StartRun(false);
    }

    /// <summary>
    /// Play again from the result screen with the headstart spent by HeadstartManager.Init.
    /// </summary>
    public void HeadRestart()
    {
        ResetLevelForRun();
        StartRun(true);
    }

    /// <summary>
    /// Back to the start screen with a new character, the level and the skins reset.
    /// </summary>
    public void RestartGame()
    {
        gameStateTask = null;
        SingletonMonoBehaviour<ChunkCleaner>.Instance.Clean();
        SingletonMonoBehaviour<EnvironmentSkinManager>.Instance.ResetSkinChange();
        SingletonMonoBehaviour<LevelManager>.Instance.CreateCharacter();
        isCharacterAlive = false;
        IsFromSaveMe = false;
        CurrentGameState = GameState.TapToStart;
    }

    /// <summary>
    /// Does what the Android back key means on the screen of the given state.
    /// </summary>
    public void AndroidbackButton(GameState state)
    {
        switch (state)
        {
            case GameState.Characters:
                CurrentGameState = GameState.TapToStart;
                break;
            case GameState.Settings:
                SingletonMonoBehaviour<UIManager>.Instance.CloseMenu();
                CurrentGameState = GameState.TapToStart;
                break;
            case GameState.Result:
                RestartGame();
                break;
        }
    }

    /// <summary>
    /// Ends the pending timed step of the flow now (e.g. skips the wait before Save Me).
    /// </summary>
    public void StopGameStateTask()
    {
        if (gameStateTask != null)
        {
            Action task = gameStateTask;
            gameStateTask = null;
            task();
        }
    }

    /// <summary>
    /// Marks a video ad playing until the application comes back (so leaving the app does not pause the run).
    /// </summary>
    public void VideoStart()
    {
        isVideoPlaying = true;
    }

    /// <summary>
    /// Puts the player's daily score into the daily challenge leaderboard.
    /// </summary>
    public void UpdateDailyChallenge(int score)
    {
        FacebookUser user = SingletonMonoBehaviour<FBManager>.Instance.FBUser;
        if (user == null)
        {
            return;
        }

        user.score = score;
        if (user.fbldb != null)
        {
            user.fbldb.score = score;
        }
    }

    #endregion Public Methods

    #region Private Methods

    private void ChangeGameState(GameState newState)
    {
        bool wasPaused = IsGamePaused;
        GameState previousState = currentGameState;

        PreviousGameState = previousState;
        currentGameState = newState;

        if (newState == GameState.TapToStart)
        {
            isTapToStartScreenExist = true;
        }
        else if (newState == GameState.Game)
        {
            isTapToStartScreenExist = false;
        }

        UpdateFirstFlowCompleted();
        if (newState == GameState.TapToStart || (newState == GameState.Pause && previousState == GameState.Popup))
        {
            // ChunkSpawner resets its generation on these states
            StartCoroutine(CleanChunksAfterReset());
        }
        if (newState == GameState.Result && isDailyChallengeToCheck)
        {
            CheckDailyChallenge();
        }
        OpenStateScreen(newState);

        if (OnGameStateChanged != null)
        {
            OnGameStateChanged(previousState, newState);
        }

        if (IsGamePaused != wasPaused && OnGamePause != null)
        {
            OnGamePause(IsGamePaused);
        }
    }

    /// <summary>
    /// Opens the screen the state shows.
    /// </summary>
    private void OpenStateScreen(GameState state)
    {
        UIManager uiManager = SingletonMonoBehaviour<UIManager>.Instance;

        switch (state)
        {
            case GameState.TapToStart:
                uiManager.OpenMenu<StartPanel>();
                uiManager.OpenOverlay<CoinsPanel>();
                RefreshDistancePanel(false);
                break;
            case GameState.Game:
                uiManager.OpenMenu<PausePanel>();
                RefreshDistancePanel(true);
                uiManager.CloseOverlay<CoinsPanel>();
                break;
            case GameState.Pause:
                uiManager.OpenMenu<PausePanel>();
                break;
            case GameState.Popup:
                // the run's pause panel goes (nothing to pause in Save Me; its back key would pause the result)
                uiManager.CloseMenu();
                uiManager.OpenModal<SaveMePanelPopup>();
                break;
            case GameState.Result:
                uiManager.OpenMenu<ResultPanel>();
                uiManager.OpenOverlay<CoinsPanel>();
                RefreshDistancePanel(false);
                break;
            case GameState.Roulette:
                uiManager.OpenModal<RoulettePanelPopup>();
                break;
            case GameState.Characters:
                uiManager.OpenMenu<CharacterPanel>();
                break;
            case GameState.Shop:
                uiManager.OpenMenu<CoinShopPanel>();
                break;
            case GameState.Settings:
                uiManager.OpenMenu<SettingsPanel>();
                break;
            case GameState.FacebookIncentive:
                uiManager.OpenModal<FacebookPopUp>();
                break;
        }
    }

    /// <summary>
    /// Lets the open DistancePanel show what the state shows (the score in a run, else the level);
    /// opens it when asked.
    /// </summary>
    private void RefreshDistancePanel(bool open)
    {
        UIManager uiManager = SingletonMonoBehaviour<UIManager>.Instance;
        DistancePanel distancePanel = uiManager.GetModal<DistancePanel>();
        if (distancePanel.IsActive)
        {
            distancePanel.ShowInfo();
        }
        else if (open)
        {
            uiManager.OpenModal<DistancePanel>();
        }
    }

    /// <summary>
    /// The first flow (onboarding) is completed once the stored onboarding state says it is finished or expired.
    /// </summary>
    private void UpdateFirstFlowCompleted()
    {
        StatisticsManager statisticsManager = SingletonMonoBehaviour<StatisticsManager>.Instance;
        statisticsManager.IsFirstFlowCompleted = statisticsManager.OnBoardingMissionsSaved == 1 || statisticsManager.OnBoardingExpired;
    }

    /// <summary>
    /// After ChunkSpawner.ResetGeneration the spawner still points at the chunk it destroyed (it goes at the end
    /// of the frame) and spawns one more chunk after it; two frames later the spawner has started again from
    /// its start position, and that left-over chunk (tracked by nothing but the ChunkCleaner) is removed.
    /// </summary>
    private IEnumerator CleanChunksAfterReset()
    {
        yield return null;
        yield return null;
        SingletonMonoBehaviour<ChunkCleaner>.Instance.Clean();
    }

    /// <summary>
    /// Clears the level of the finished run before a new run starts from the result screen.
    /// </summary>
    private void ResetLevelForRun()
    {
        gameStateTask = null;
        SingletonMonoBehaviour<ChunkCleaner>.Instance.Clean();
        ChunkSpawner chunkSpawner = SingletonMonoBehaviour<LevelManager>.Instance.Level.CurrentChunkSpawner;
        chunkSpawner.ResetGeneration(true);
        chunkSpawner.isCandyChunk = true;
        StartCoroutine(CleanChunksAfterReset());
        SingletonMonoBehaviour<EnvironmentSkinManager>.Instance.ResetSkinChange();
        SingletonMonoBehaviour<LevelManager>.Instance.CreateCharacter();
    }

    /// <summary>
    /// Starts a run with the level's character.
    /// </summary>
    private void StartRun(bool withHeadstart)
    {
        LevelManager levelManager = SingletonMonoBehaviour<LevelManager>.Instance;

        SingletonMonoBehaviour<StatisticsManager>.Instance.ResetStatistics();
        levelManager.SpeedMultiplier = OnlineSettingsManager.Settings.NormalSpeed;
        distanceTimer = 0f;
        isRunCounted = false;
        isCharacterAlive = true;
        IsFromSaveMe = false;

        Character character = levelManager.Character;
        if (!withHeadstart)
        {
            character.StopTweeners();
            character.IsEnableInputAndPhisics = true;
        }

        CurrentGameState = GameState.Game;

        if (withHeadstart)
        {
            SingletonMonoBehaviour<HeadstartManager>.Instance.StartHeadstart(character);
        }
    }

    /// <summary>
    /// Holding the screen lifts the character, releasing it lets the character drop.
    /// </summary>
    private void UpdateInput()
    {
        if (IsGamePaused || !isCharacterAlive)
        {
            return;
        }

        Character character = SingletonMonoBehaviour<LevelManager>.Instance.Character;
        if (character == null || !character.IsEnableInputAndPhisics)
        {
            return;
        }

        bool isPressed = Input.GetMouseButton(0);
        if (isPressed && !character.IsCharacterFly)
        {
            character.CharacterUp();
        }
        else if (!isPressed && character.IsCharacterFly)
        {
            character.CharachterDown();
        }
    }

    /// <summary>
    /// Counts the distance flown: one unit per ScoreUpdateDelay of flight at normal speed.
    /// </summary>
    private void UpdateDistance()
    {
        if (IsGamePaused || !isCharacterAlive || scoreUpdateDelay <= 0f)
        {
            return;
        }

        distanceTimer += Time.deltaTime * SingletonMonoBehaviour<LevelManager>.Instance.SpeedMultiplier;
        while (distanceTimer >= scoreUpdateDelay)
        {
            distanceTimer -= scoreUpdateDelay;
            SingletonMonoBehaviour<StatisticsManager>.Instance.Distance++;
        }
    }

    private void UpdateGameStateTask()
    {
        if (gameStateTask == null)
        {
            return;
        }

        gameStateTaskTimeLeft -= Time.unscaledDeltaTime;
        if (gameStateTaskTimeLeft <= 0f)
        {
            StopGameStateTask();
        }
    }

    private void SetGameStateTask(Action task, float delay)
    {
        gameStateTask = task;
        gameStateTaskTimeLeft = delay;
    }

    /// <summary>
    /// Updates what the game keeps of a finished run: games count, high score, leaderboard and achievements, missions.
    /// </summary>
    private void RegisterRunEnd()
    {
        StatisticsManager statisticsManager = SingletonMonoBehaviour<StatisticsManager>.Instance;
        GameCenterManager gameCenterManager = SingletonMonoBehaviour<GameCenterManager>.Instance;

        if (!isRunCounted)
        {
            isRunCounted = true;
            statisticsManager.GamesCount++;
            statisticsManager.SessionGamesCount++;
        }

        int score = statisticsManager.Score;
        if (score > statisticsManager.HighScore)
        {
            statisticsManager.HighScore = score;
        }

        gameCenterManager.ReportLeaderboardScore(statisticsManager.HighScore);
        gameCenterManager.ReportAchievementHighScore(statisticsManager.HighScore);
        gameCenterManager.ReportAchievementTotalScore(statisticsManager.TotalScore + score);
        gameCenterManager.ReportAchievementTries(statisticsManager.GamesCount);

        MissionManager missionManager = SingletonMonoBehaviour<MissionManager>.Instance;
        if (missionManager.CurrentMission != null)
        {
            // the last pickup was counted when it was taken
            statisticsManager.lastPickupTaken = new int[9];
            missionManager.Evaluate();
        }

        isDailyChallengeToCheck = true;
    }

    /// <summary>
    /// Checks the daily challenge's conditions once per run, with what the whole run (revives included) gathered,
    /// and keeps its progress.
    /// </summary>
    private void CheckDailyChallenge()
    {
        isDailyChallengeToCheck = false;

        DailyChallengeManager dailyChallengeManager = SingletonMonoBehaviour<DailyChallengeManager>.Instance;
        Mission challenge = dailyChallengeManager.CurrentMission;
        if (challenge == null || !challenge.IsActive)
        {
            return;
        }

        challenge.CheckObjectivesChallenge();
        dailyChallengeManager.SavedMission = challenge;
    }

    #endregion Private Methods

    #region Events Handlers

    private void StartPanel_OnScreenTapped()
    {
        if (currentGameState == GameState.TapToStart && SingletonMonoBehaviour<LevelManager>.Instance.Character != null)
        {
            StartRun(false);
        }
    }

    /// <summary>
    /// The character hit an obstacle: the run ends, Save Me opens after the camera shake.
    /// </summary>
    private void Character_OnTriggerBlock()
    {
        if (currentGameState != GameState.Game || !isCharacterAlive)
        {
            return;
        }

        isCharacterAlive = false;
        RegisterRunEnd();
        SetGameStateTask(() => CurrentGameState = GameState.Popup, saveMeDelay);
    }

    /// <summary>
    /// FBManager makes the daily leaderboard's bots at start from level 3 on; a player who reaches level 3 during
    /// the session gets them now (the leaderboard and Save Me pick a rival among them), playing under the same row.
    /// </summary>
    private void StatisticsManager_OnLevelChanged(int level)
    {
        FBManager fbManager = SingletonMonoBehaviour<FBManager>.Instance;
        if (level <= 2 || fbManager.fakeFBUsers.Count > 0)
        {
            return;
        }

        FacebookUser player = fbManager.myOfflineUser;
        fbManager.FakeListCreator();
        fbManager.FakeConstructor();
        if (player != null)
        {
            fbManager.myOfflineUser = player;
        }
    }

    private void Tutorial_OnShownChanged(bool isShown)
    {
        if (currentGameState == GameState.Game && OnGamePause != null)
        {
            OnGamePause(isShown);
        }
    }

    #endregion Events Handlers
}
