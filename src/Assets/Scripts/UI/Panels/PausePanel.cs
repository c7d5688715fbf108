/*
 * Switches the in-game HUD between the gameplay and pause screens when the game state changes, and
 * lets the player pause or resume with the pause button, a tap on the unpause background, or the
 * Escape key. The click and key handlers only set GameManager's current state. The screens change
 * in GameManager_OnGameStateChanged, which is subscribed only while the panel is enabled. Pausing
 * turns off the character's death collider. Resuming turns it back on and raises
 * UnpauseOnScreenTapped. Initialize wires the button listeners, so clicks do nothing before it
 * runs.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PausePanel : PanelBase
{

    [SerializeField]
    Transform unpauseTransform;

    [SerializeField]
    RectTransform pauseTransform;

    [SerializeField]
    GameObject pauseScreen;

    [SerializeField]
    GameObject gameplayScreen;

    [SerializeField]
    Button pauseButton;

    [SerializeField]
    Button unpauseBackground;

    StatisticsManager statisticsManager;

    bool previousMultiplier;

    public static event Action UnpauseOnScreenTapped;

    public override void Initialize(Transform active, Transform inactive)
    {
        base.Initialize(active, inactive);

        statisticsManager = StatisticsManager.Instance;

        pauseButton.onClick.AddListener(PauseButton_OnClick);
        unpauseBackground.onClick.AddListener(UnpauseButton_OnClick);
    }

    void OnEnable()
    {
        GameManager.OnGameStateChanged += GameManager_OnGameStateChanged;
    }

    void OnDisable()
    {
        GameManager.OnGameStateChanged -= GameManager_OnGameStateChanged;
    }

    protected override void Show()
    {
        base.Show();

        // A zero-duration tween first snaps the pause element to y 40, then it slides to -50 over
        // 0.15 s, so every show starts from the same place.
        pauseTransform.DOAnchorPosY(40, 0);
        pauseTransform.DOAnchorPosY(-50, 0.15f);
    }

    protected override void Hide()
    {
        pauseTransform.DOAnchorPosY(-50, 0f);
        // base.Hide runs only when the 0.1 s slide back up to 40 completes, so the panel stays
        // visible while it animates out.
        pauseTransform.DOAnchorPosY(40, 0.1f).OnComplete(base.Hide);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape toggles: from Pause it resumes, and from any other state, Settings and Popup
            // included, it pauses.
            switch (GameManager.Instance.CurrentGameState)
            {
                case GameState.Pause:
                    UnpauseButton_OnClick();
                    break;
                default:
                    PauseButton_OnClick();
                    break;
            }
        }
    }

    void SetActiveForGameObjects(bool isActive, params GameObject[] objects)
    {
        for (int i = 0; i < objects.Length; i++)
            objects[i].SetActive(isActive);
    }

    void SkipButton_OnClick()
    {
        GameManager.Instance.StopGameStateTask();
    }

    void PauseButton_OnClick()
    {
        GameManager gameManager = GameManager.Instance;
        // This guard stops a second pause from disabling the collider again or setting the state a
        // second time.
        if (!gameManager.IsGamePaused)
        {
            LevelManager.Instance.Character.SetDeathColliderEnabled(false);
            GameManager.Instance.CurrentGameState = GameState.Pause;
        }
    }

    void UnpauseButton_OnClick()
    {
        // There is no paused check here, so each call sets Game, re-enables the collider and
        // raises UnpauseOnScreenTapped.
        GameManager.Instance.CurrentGameState = GameState.Game;
        LevelManager.Instance.Character.SetDeathColliderEnabled(true);
        UnpauseOnScreenTapped?.Invoke();
    }

    void GameManager_OnGameStateChanged(GameState prevState, GameState state)
    {
        switch (state)
        {
            case GameState.Game:
                // The silent-coins flag is cleared only when Game is entered from a state other
                // than Pause, so resuming from pause leaves it as it was.
                if (prevState != GameState.Pause)
                {
                    StatisticsManager.Instance.IsSilentCoinsChangeForTransaction = false;
                }
                SetActiveForGameObjects(true, gameplayScreen);

                SetActiveForGameObjects(false, pauseScreen);
                break;
            // Popup leaves both screens as they were.
            case GameState.Popup:
                break;
            case GameState.Pause:
                // A zero-duration tween resets the unpause element to half size, then it grows to
                // full size over 0.2 s.
                unpauseTransform.DOScale(0.5f, 0);
                unpauseTransform.DOScale(1, 0.2f);

                SetActiveForGameObjects(false, gameplayScreen);

                SetActiveForGameObjects(true, pauseScreen);
                break;
            case GameState.Settings:
                SetActiveForGameObjects(false, pauseScreen, gameplayScreen);
                
                break;
            case GameState.Characters:
                SetActiveForGameObjects(false, pauseScreen, gameplayScreen);
                break;
        }
    }

}
