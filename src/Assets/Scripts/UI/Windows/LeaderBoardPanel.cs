/*
 * Builds the daily-challenge leaderboard popup. It assembles a user list, which holds the eligible
 * Facebook friends plus the player when logged in, or fake users with the player appended
 * otherwise. It orders that list by score and instantiates one row per user under playerParent,
 * tracking the rows in fakeFBFriendsLeaderboardObjects. Initialize wires the buttons and builds
 * the rows once; Init rebuilds them, reorders them on screen, updates the chest and may grant the
 * daily reward. Update refreshes the countdown every frame, and both buttons end by evaluating
 * missions, hiding the panel and setting the next game state.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using System.Linq;

public class LeaderBoardPanel : PanelPopup
{
    [SerializeField] protected Button closeButton;
    [SerializeField] protected Button mainButton;
    [SerializeField] TextMeshProUGUI title;
    [SerializeField] TextMeshProUGUI fbButton;
    [SerializeField] TextMeshProUGUI timerLabel;
    [SerializeField] GameObject playerData;
    [SerializeField] GameObject rivalsDataObject;
    [SerializeField] RectTransform playerParent;
    [SerializeField] GameObject opnenedChest;
    [SerializeField] GameObject closedChest;

    [Header("List of FBusers Object")]
    public List<FBFriendLeaderboardObject> fakeFBFriendsLeaderboardObjects;

    private System.Action mainCallback;
    private GameManager gameManager;

    public List<FacebookUser> allUsers;
    /// <summary>
    /// Holds the player's row index from the last sort; on the logged-in path its previous value is
    /// the insertion point before it is replaced.
    /// </summary>
    private int myIndex;
    int rivalsNum = 3;

    public override void Initialize(Transform active, Transform inactive)
    {
        base.Initialize(active, inactive);
        closeButton.onClick.AddListener(CloseButton_OnClick);
        mainButton.onClick.AddListener(MainButton_OnClick);

        // SortFakeFriends already creates rows, but SetupPlayerobjects destroys existing rows
        // first, so the list still ends with one row per user.
        SetLeaderBoardPopup();
        SortFakeFriends();
        SetupPlayerobjects();
    }

    public override void Init()
    {
        base.Init();
        ActivateLogin();
        // Order matters: rebuild the rows, sort them ascending by score, then push each to the
        // first sibling slot, so the highest score ends up on top.
        SortFakeFriends();
        SortPrefabs();
        MovePrefabs();
        SetChest();
        // Runs after SetChest and calls SetChest again itself if it grants the reward.
        GiveReward();

    }

    private void Start()
    {
        gameManager = GameManager.InstanceIfExist; // to detect if there is a gamemanager present in the scene.
    }


    public void SetLeaderBoardPopup()
    {
        title.text = LocalisationManager.Instance.GetTextByKey("ui.popup.fbleaderboard.title");
        fbButton.text = LocalisationManager.Instance.GetTextByKey("ui.popup.fbleaderboard.mainbutton");
    }

    void Update()
    {
        // Called every frame so the countdown label and the daily reset follow the clock without
        // extra timers.
        TimeSetter();
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CloseButton_OnClick();
        }

    }

    private void CloseButton_OnClick()
    {
        SetAfterDailyScreen();
        MissionManager.Instance.Evaluate();
        Hide();
    }

    public virtual void MainButton_OnClick()
    {
        // The panel hides first; a login is attempted only when not logged in and the network is
        // reachable, and every branch still updates the game state.
        Hide();
        MissionManager.Instance.Evaluate();
        if (!Facebook.Unity.FB.IsLoggedIn)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                SetAfterDailyScreen();
            }
            else
            {
                FBManager.Instance.FBLogIn();
                SetAfterDailyScreen();
            }
        }
        else
        {
            SetAfterDailyScreen();
        }

        
    }

    private void SetAfterDailyScreen()
    {
        // With no GameManager in the scene the state change is skipped entirely.
        if (gameManager == null)
        {
            return;
        }
        // TapToStart stays TapToStart; any other state moves to Result.
        if (gameManager.CurrentGameState == GameState.TapToStart)
        {
            gameManager.CurrentGameState = GameState.TapToStart;
        }
        else
        {
            gameManager.CurrentGameState = GameState.Result;
        }
    }

    private void SetupPlayerobjects()
    {
        DestroyPlayerObjects();
        // indexOfMyCharacter is an IndexOf search on allUsers, so the player's row gets the
        // playerData prefab and all others the rival prefab; if the player is absent, every row is
        // a rival.
        for (int i = 0; i < allUsers.Count; i++)
        {
            GameObject clone = Instantiate(i == indexOfMyCharacter ? playerData : rivalsDataObject);
            clone.transform.SetParent(playerParent, false);

            clone.transform.localScale = Vector3.one;
            clone.transform.localRotation = Quaternion.identity;

            clone.GetComponent<FBFriendLeaderboardObject>().Initialize(allUsers[i]);
            fakeFBFriendsLeaderboardObjects.Add(clone.GetComponent<FBFriendLeaderboardObject>());
        }
    }

    public void SortFakeFriends()
    {
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            FBManager.Instance.CheckFBUsersAvailability();
            allUsers = new List<FacebookUser>(FBManager.Instance.elegibleFBusers);
            // Mathf.Min keeps the insertion point within 0..Count, e.g. myIndex 5 with 3 friends
            // inserts at 3.
            allUsers.Insert(Mathf.Min(myIndex, allUsers.Count),FBManager.Instance.FBUser);
            FBManager.Instance.FBUser.score = StatisticsManager.Instance.DailyScore;
            // Read before the descending sort, so this records the player's pre-sort position.
            myIndex = indexOfMyCharacter;
            // Descending order puts the highest score at index 0.
            allUsers = allUsers.OrderByDescending(i=>i.score).ToList();
            DestroyPlayerObjects();
            SetupPlayerobjects();
        }
        else
        {
            allUsers = new List<FacebookUser>(FBManager.Instance.fakeFBUsers);
            allUsers = allUsers.OrderByDescending(i=>i.score).ToList();
            // On this path the player is appended after sorting, so the player's row is always
            // last whatever the score.
            allUsers.Add(FBManager.Instance.FBUser);
            myIndex = indexOfMyCharacter;
            SetupPlayerobjects();
        }
    }

    public void SortPrefabs()
    {
        // Ascending by the row's own score, which MovePrefabs relies on.
        fakeFBFriendsLeaderboardObjects = fakeFBFriendsLeaderboardObjects.OrderBy(i => i.score).ToList();
    }

    public void MovePrefabs()
    {
        foreach (var item in fakeFBFriendsLeaderboardObjects)
        {
            // Example with scores 5, 10, 20: after the loop the sibling order is 20, 10, 5.
            if (item != null) item.transform.SetAsFirstSibling();
        }
    }

    private int indexOfMyCharacter
    {
        get
        {
            // Returns -1 when the player's user is not in allUsers.
            return allUsers.IndexOf(FBManager.Instance.FBUser);
        }
    }

    private void TimeSetter()
    {
        int sec;
        // A negative interval means the challenge period has ended: score, completion flag and
        // challenge are reset and the timer shows zero.
        if (StatisticsManager.Instance.LastDailyChallengeInterval.TotalSeconds < 0)
        {
            sec = 0;
            StatisticsManager.Instance.DailyScore = 0;
            StatisticsManager.Instance.IsDailyChallengeCompleted = false;
            StatisticsManager.Instance.ResetDailyChallenge();
        }
        else
        {
            sec = (int)StatisticsManager.Instance.LastDailyChallengeInterval.TotalSeconds;
        }
        // Example: 3725 seconds gives hours 1, min 2, seconds 5, shown as 01:02:05; 24 hours or
        // more rolls into the TimeSpan's days, which this format does not show.
        int hours = (sec) / 60 / 60;
        int min = (sec - hours * 60 * 60) / 60;
        int seconds = sec - hours * 60 * 60 - min * 60;
        var t = new System.TimeSpan(hours, min, seconds);
        timerLabel.text = string.Format("{0:hh\\:mm\\:ss}", t);
    }

    private void SetChest()
    {
        if (StatisticsManager.Instance.IsDailyChallengeCompleted)
        {
            opnenedChest.SetActive(true);
            closedChest.SetActive(false);
        }
        else
        {
            opnenedChest.SetActive(false);
            closedChest.SetActive(true);
        }
    }

    private void GiveReward()
    {
        // Copy without the player; since allUsers is sorted descending, index 0 is then the best
        // other user.
        List<FacebookUser> orderedUsers = new List<FacebookUser>(allUsers);
        orderedUsers.RemoveAt(indexOfMyCharacter);
        // The reward needs the player's fbldb score to beat that user's score, the challenge not
        // yet completed, and the leaderboard flagged as shown.
        if(orderedUsers.Count > 0 && orderedUsers[0].score < allUsers[indexOfMyCharacter].fbldb.score && !StatisticsManager.Instance.IsDailyChallengeCompleted && StatisticsManager.Instance.IsLeaderBoardShown == true){
                        StatisticsManager.Instance.Coins += OnlineSettingsManager.Settings.DailyChallengeCandyReward;
            StatisticsManager.Instance.Headstarts += OnlineSettingsManager.Settings.DailyChallengeHeadStartReward;
            StatisticsManager.Instance.ReviveTokens += OnlineSettingsManager.Settings.DailyChallengeReviveReward;
            // Setting the flag stops later Init calls from paying again until TimeSetter resets
            // it.
            StatisticsManager.Instance.IsDailyChallengeCompleted = true;
            SetChest();
        }

    }

    private void DestroyPlayerObjects()
    {
        foreach (var item in fakeFBFriendsLeaderboardObjects)
        {
            // Rows destroyed elsewhere compare equal to null and are skipped.
            if (item != null) Destroy(item.gameObject);
        }
        fakeFBFriendsLeaderboardObjects.Clear();
    }

    private void ActivateLogin()
    {
        // Under COPPA the login button is always hidden; otherwise it shows only while not logged
        // in to Facebook.
        if(COPPAManager.Instance.IsCoppaBehaviour)
        {
            mainButton.gameObject.SetActive(false);
        }else
        {
            mainButton.gameObject.SetActive(!StatisticsManager.Instance.IsLoggedToFacebook);
        }
    }
}
