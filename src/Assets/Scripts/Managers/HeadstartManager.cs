/// <summary>
/// Headstart: a spent headstart opens the next run at HeadstartSpeed, the character flying untouchable
/// for HeadstartDuration of distance, then the run goes on at normal speed.
/// </summary>
public class HeadstartManager : SingletonMonoBehaviour<HeadstartManager>
{
    #region Fields

    /// <summary>
    /// Distance at which the running headstart ends
    /// </summary>
    private int endDistance;

    /// <summary>
    /// Character flying the headstart
    /// </summary>
    private Character character;

    #endregion Fields

    #region Properties

    /// <summary>
    /// A headstart has been spent and waits for the run to start
    /// </summary>
    public bool IsPending { get; private set; }

    /// <summary>
    /// A headstart is running
    /// </summary>
    public bool IsActive { get; private set; }

    /// <summary>
    /// Level speed multiplier during a headstart
    /// </summary>
    public float HeadstartSpeed
    {
        get { return OnlineSettingsManager.Settings.HeadstartSpeed; }
    }

    /// <summary>
    /// Distance flown during a headstart
    /// </summary>
    public int HeadstartDuration
    {
        get { return OnlineSettingsManager.Settings.HeadstartDuration; }
    }

    #endregion Properties

    #region Unity Methods

    private void Update()
    {
        if (!IsActive)
        {
            return;
        }

        if (character == null || SingletonMonoBehaviour<StatisticsManager>.Instance.Distance >= endDistance)
        {
            StopHeadstart();
        }
        else
        {
            // the character stays untouchable even if a resume from pause switched its death collider on
            character.SetDeathColliderEnabled(false);
        }
    }

    #endregion Unity Methods

    #region Public Methods

    /// <summary>
    /// Spends one headstart for the next run.
    /// </summary>
    public void Init()
    {
        StatisticsManager statisticsManager = SingletonMonoBehaviour<StatisticsManager>.Instance;
        if (IsPending || statisticsManager.Headstarts <= 0)
        {
            return;
        }

        statisticsManager.Headstarts--;
        IsPending = true;
    }

    /// <summary>
    /// Starts the spent headstart with the run's character: level at HeadstartSpeed, character untouchable
    /// and without input until the headstart distance is flown.
    /// </summary>
    public void StartHeadstart(Character runCharacter)
    {
        if (!IsPending)
        {
            return;
        }

        IsPending = false;
        IsActive = true;
        character = runCharacter;
        endDistance = SingletonMonoBehaviour<StatisticsManager>.Instance.Distance + HeadstartDuration;

        SingletonMonoBehaviour<StatisticsManager>.Instance.HeadstartsUsedSession++;
        SingletonMonoBehaviour<LevelManager>.Instance.SpeedMultiplier = HeadstartSpeed;

        character.IsEnableInputAndPhisics = false;
        character.SetDeathColliderEnabled(false);
        character.HeadstartAnimation();
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Ends the running headstart and gives the character back to the player.
    /// </summary>
    private void StopHeadstart()
    {
        IsActive = false;
        SingletonMonoBehaviour<LevelManager>.Instance.SpeedMultiplier = OnlineSettingsManager.Settings.NormalSpeed;

        if (character != null)
        {
            character.StopTweeners();
            character.IsEnableInputAndPhisics = true;
            character.SetDeathColliderEnabled(true);
            character.StopHeadstartAnimation();
        }

        character = null;
    }

    #endregion Private Methods
}
