/// <summary>
/// The prefixes of the game's leaderboard and achievement ids, given by the bundle prefix of T.
/// </summary>
public abstract class BundlePrefixAbstract<T> where T : BundlePrefixAbstract<T>, new()
{
    /// <summary>
    /// The prefix every id of this bundle starts with.
    /// </summary>
    protected abstract string BundlePrefix { get; }

    public static string LeaderboardIDPrefix()
    {
        return new T().BundlePrefix + ".leaderboard.";
    }

    public static string AchievementIDPrefix()
    {
        return new T().BundlePrefix + ".achievement.";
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
