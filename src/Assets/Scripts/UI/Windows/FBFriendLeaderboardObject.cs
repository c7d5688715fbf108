using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of the daily leaderboard: the user's name, score and picture (a bot shows the picture
/// of its character). The row refreshes from its user each time it is shown.
/// </summary>
public class FBFriendLeaderboardObject : MonoBehaviour
{
    #region Fields

    [SerializeField] private TextMeshProUGUI nameLabel;
    [SerializeField] private TextMeshProUGUI scoreLabel;
    [SerializeField] private Image picture;

    public Sprite[] charPics;   // picture of each character, by character id

    public int score;

    private FacebookUser user;

    #endregion

    #region Methods

    public void Initialize(FacebookUser facebookUser)
    {
        user = facebookUser;
        user.fbldb = this;
        Refresh();
    }

    private void OnEnable()
    {
        if (user != null)
        {
            Refresh();
        }
    }

    private void Refresh()
    {
        score = user.score;
        nameLabel.text = user.name;
        scoreLabel.text = score.ToString();
        if (user.pic != null)
        {
            picture.sprite = user.pic;
        }
        else if (charPics != null && user.idChar >= 0 && user.idChar < charPics.Length)
        {
            picture.sprite = charPics[user.idChar];
        }
    }

    #endregion
}
