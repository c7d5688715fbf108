/// <summary>
/// The prefixes of the game's leaderboard and achievement ids, given by the bundle prefix of T.
/// </summary>
public abstract class BundlePrefixAbstract<T> where T : BundlePrefixAbstract<T>, new()
{
    private static T instance;

    private static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new T();
            }
            return instance;
        }
    }

    /// <summary>
    /// The prefix every id of this bundle starts with.
    /// </summary>
    protected abstract string BundlePrefix { get; }

    public static string LeaderboardIDPrefix()
    {
        return Instance.BundlePrefix + ".leaderboard.";
    }

    public static string AchievementIDPrefix()
    {
        return Instance.BundlePrefix + ".achievement.";
    }
}

/// <summary>
/// The bundle prefix of the game's resources.
/// </summary>
public class BundlePrefixResources : BundlePrefixAbstract<BundlePrefixResources>
{
    protected override string BundlePrefix
    {
        get { return "jellycopter"; }
    }
}
