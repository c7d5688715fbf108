using System;

/// <summary>
/// Tutorial hints of the player's first run (GameManager.Tutorial): while it is active, touching the ceiling
/// or the floor does not kill the character but shows TutorialPanel ("RELEASE TO DIVE!" / "HOLD TO FLY!")
/// and holds the run until the player does what the hint says. Once both gestures have been done the
/// tutorial is over, so the first run can end like any other.
/// </summary>
public class TutorialManager
{
    #region Static Fields

    /// <summary>
    /// Set when the tutorial is switched off (onboarding skipped or finished)
    /// </summary>
    public static bool isOff;

    /// <summary>
    /// Set when the onboarding is over
    /// </summary>
    public static bool isOver;

    #endregion Static Fields

    #region Fields

    /// <summary>
    /// Called with true when a hint is shown and with false when it is hidden
    /// </summary>
    private readonly Action<bool> onShownChanged;

    /// <summary>
    /// Kind of the hint on screen (ceiling or floor)
    /// </summary>
    private bool isTopShown;

    /// <summary>
    /// The player did what the ceiling hint / the floor hint says
    /// </summary>
    private bool isTopTaught;
    private bool isBottomTaught;

    #endregion Fields

    public TutorialManager(Action<bool> onShownChanged)
    {
        this.onShownChanged = onShownChanged;
    }

    #region Properties

    /// <summary>
    /// True during the first run of the onboarding until both hints have been followed: neither switched off
    /// nor over, no game played yet, and the stored onboarding state not finished or expired.
    /// </summary>
    public bool IsActive
    {
        get
        {
            StatisticsManager statisticsManager = SingletonMonoBehaviour<StatisticsManager>.Instance;
            return !isOff && !isOver && statisticsManager.GamesCount == 0 &&
                   statisticsManager.OnBoardingMissionsSaved != 1 && !statisticsManager.OnBoardingExpired;
        }
    }

    /// <summary>
    /// True while a hint is on screen
    /// </summary>
    public bool IsShown { get; private set; }

    #endregion Properties

    #region Public Methods

    /// <summary>
    /// Shows the hint for a touch of the ceiling (isTop) or of the floor.
    /// </summary>
    public void Show(bool isTop)
    {
        if (IsShown)
        {
            return;
        }

        IsShown = true;
        isTopShown = isTop;
        SingletonMonoBehaviour<UIManager>.Instance.OpenModal<TutorialPanel>().SetIsTop(isTop);
        onShownChanged(true);
    }

    /// <summary>
    /// Hides the hint once the player did what it says and lets the run go on.
    /// </summary>
    public void Hide()
    {
        if (!IsShown)
        {
            return;
        }

        IsShown = false;
        if (isTopShown)
        {
            isTopTaught = true;
        }
        else
        {
            isBottomTaught = true;
        }

        if (isTopTaught && isBottomTaught)
        {
            isOver = true;
        }

        SingletonMonoBehaviour<UIManager>.Instance.CloseModal<TutorialPanel>();
        onShownChanged(false);
    }

    #endregion Public Methods
}
