/// <summary>
/// Holds the loading state of the scene: whether the online settings info has been requested
/// and whether the COPPA age screen has to be displayed.
/// </summary>
public class SceneLoader
{
    /// <summary>
    /// True once the online settings have been requested (the character list may be refreshed from them).
    /// </summary>
    public static bool info;

    /// <summary>
    /// True when the user's country needs the COPPA age screen.
    /// </summary>
    public bool IsCoppaDisplayed { get; set; }
}
