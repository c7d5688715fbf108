using UnityEngine;

/// <summary>
/// Prepares the Facebook friends for the daily leaderboard once they are known: a friend is shown
/// with a character, like the bots, so the score lines and rows can draw him.
/// </summary>
public class FBLeaderboardManager : SingletonMonoBehaviour<FBLeaderboardManager>
{
    #region Methods

    public void Initialize()
    {
        foreach (FacebookUser user in SingletonMonoBehaviour<FBManager>.Instance.fbUsers)
        {
            if (user.idChar < 0)
            {
                user.idChar = Random.Range(1, 8);
                user.idSkin = Random.Range(1, 9);
            }
        }
    }

    #endregion
}
