using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;

/// <summary>
/// A Struct for calculating the different prices in the game
/// </summary>
[Serializable]
public struct Price
{
    [SerializeField]
    private int score;

    [SerializeField]
    private int price;

    /// <summary>
    /// A struct constructor must assign every field before calling property setters, hence the
    /// zeroing first.
    /// </summary>
    public Price(int score, int multiplier)
    {
        this.score = 0;
        this.price = 0;
        Score = score;
        PriceValue = multiplier;
    }

    /// <summary>
    /// The score needed to get this price.
    /// </summary>
    /// <value>The score.</value>
    public int Score
    {
        get
        {
            return score;
        }
        private set
        {
            score = value;
        }
    }

    /// <summary>
    /// How much coins you get.
    /// </summary>
    /// <value>The multiplier.</value>
    public int PriceValue
    {
        get
        {
            return price;
        }
        private set
        {
            price = value;
        }
    }

    /// <summary>
    /// Checks if distance is in range.
    /// </summary>
    /// <returns><c>true</c>, if distance in range was ised, <c>false</c> otherwise.</returns>
    /// <param name="distance">The distance travelt..</param>
    /// <param name="other">The previous index in the Price array.</param>
    public bool IsDistanceInRange(int distance, Price other)
    {
        return Score >= distance && other.Score < distance;
    }

    /// <summary>
    /// Checks if distance is in range.
    /// </summary>
    /// <returns><c>true</c>, if distance in range was ised, <c>false</c> otherwise.</returns>
    /// <param name="distance">The distance travelt..</param>
    public bool IsDistanceInRange(int distance)
    {
        return Score >= distance;
    }

    /// <summary>
    /// Checks if distance is in range on the last index.
    /// </summary>
    /// <returns><c>true</c>, if distance in range was ised, <c>false</c> otherwise.</returns>
    /// <param name="distance">The distance travelt..</param>
    public bool IsLastInRange(int distance)
    {
        return Score <= distance;
    }
}


[Serializable]
public struct Multiplier
{
    [SerializeField]
    private int score;

    [SerializeField]
    private int multiplier;

    /// <summary>
    /// All fields are zeroed first for the same struct rule as Price.
    /// </summary>
    public Multiplier(int score, int multiplier)
    {
        this.score = 0;
        this.multiplier = 0;
        Score = score;
        MultiplierValue = multiplier;
    }

    /// <summary>
    /// The score needed to get this multiplyer.
    /// </summary>
    /// <value>The score.</value>
    public int Score
    {
        get
        {
            return score;
        }
        private set
        {
            score = value;
        }
    }

    /// <summary>
    /// How much coins you get.
    /// </summary>
    /// <value>The multiplier.</value>
    public int MultiplierValue
    {
        get
        {
            return multiplier;
        }
        private set
        {
            multiplier = value;
        }
    }

    /// <summary>
    /// Checks if distance is in range.
    /// </summary>
    /// <returns><c>true</c>, if distance in range was ised, <c>false</c> otherwise.</returns>
    /// <param name="distance">The distance travelt..</param>
    /// <param name="other">The next index in the Multiplier array.</param>
    public bool IsDistanceInRange(int distance, Multiplier other)
    {
        return Score <= distance && other.Score > distance;
    }

    /// <summary>
    /// Checks if distance is in range.
    /// </summary>
    /// <returns><c>true</c>, if distance in range was ised, <c>false</c> otherwise.</returns>
    /// <param name="distance">The distance travelt..</param>
    public bool IsDistanceInRange(int distance)
    {
        return Score <= distance;
    }
}

/// <summary>
/// Score manager.
/// </summary>
public class ScoreManager : SingletonMonoBehaviour<ScoreManager>
{
    [SerializeField]
    private Price[] prices;

    [SerializeField]
    private Multiplier[] multipliers;
    
    [SerializeField]
    private float minHighScoreFractionToSave;

    public List<FacebookUser> sortedFbUsers;

    public float MinHighScoreFractionToSave
    {
        get
        {
            return minHighScoreFractionToSave;
        }
    }


    private Player[] friends;
    /// <summary>
    /// Fetched once and cached. It is fetched again only if the cached result is null.
    /// </summary>
    public Player[] Friends
    {
        get
        {
            if (friends == null)
            {
                friends = LLGameCenterManager.Instance.Friends();
            }
            return friends;
        }
    }

    private int lowestScore;

    /// <summary>
    /// Returns a friend only when the score exactly matches the one at LastFriendIndex, then
    /// advances the index cyclically. The list is rebuilt and sorted on every call.
    /// </summary>
    public FacebookUser NextFriends(int score)
    {
        CleanTempFBList();
        if (sortedFbUsers.Count > 0)
        {
            // Resets the index if the list has shrunk since it was stored.
            if (SingletonMonoBehaviour<StatisticsManager>.Instance.LastFriendIndex >= sortedFbUsers.Count)
                SingletonMonoBehaviour<StatisticsManager>.Instance.LastFriendIndex = 0;
            if (score == sortedFbUsers[SingletonMonoBehaviour<StatisticsManager>.Instance.LastFriendIndex].score)
            {
                var result = sortedFbUsers[SingletonMonoBehaviour<StatisticsManager>.Instance.LastFriendIndex];
                SingletonMonoBehaviour<StatisticsManager>.Instance.LastFriendIndex++;
                if (SingletonMonoBehaviour<StatisticsManager>.Instance.LastFriendIndex == sortedFbUsers.Count)
                    SingletonMonoBehaviour<StatisticsManager>.Instance.LastFriendIndex = 0;
                return result;
            }
            return null;
        }
        else
        {
            return null;
        }

    }

    public void CleanTempFBList()
    {
        if (sortedFbUsers == null)
        {
            sortedFbUsers = new List<FacebookUser>();
        }
        else
        {
            sortedFbUsers.Clear();
        }
        // Real friends when logged in, otherwise the fake list. Both are sorted by ascending
        // score.
        if (FB.IsLoggedIn)
        {
            sortedFbUsers = new List<FacebookUser>(SingletonMonoBehaviour<FBManager>.Instance.fbUsers.OrderBy(fbus => fbus.score).ToList()
        );

        }
        else
        {
            sortedFbUsers = new List<FacebookUser>(SingletonMonoBehaviour<FBManager>.Instance.fakeFBUsers.OrderBy(fbus => fbus.score).ToList());
        }

    }

    /// <summary>
    /// Calculates and returns current multiplier.
    /// </summary>
    /// <returns>The multiplier.</returns>
    /// <param name="score">The score.</param>
    public int Multiplier(int score)
    {
        if (multipliers.Length > 0)
        {
            for (var i = 0; i < multipliers.Length; i++)
            {
                if (i == multipliers.Length - 1)
                {
                    if (multipliers[i].IsDistanceInRange(score))
                    {
                        return multipliers[i].MultiplierValue;
                    }
                }
                else
                {
                    if (multipliers[i].IsDistanceInRange(score, multipliers[i + 1]))
                    {
                        return multipliers[i].MultiplierValue;
                    }
                }
            }
        }
        return 1;
    }

    /// <summary>
    /// Calculates and returns current price.
    /// </summary>
    /// <returns>The price.</returns>
    /// <param name="score">The score.</param>
    public int Price(int score)
    {
        if (prices.Length > 0)
        {
            for (var i = 0; i < prices.Length; i++)
            {
                if (i == 0)
                {
                    if (prices[i].IsDistanceInRange(score))
                    {
                        return prices[i].PriceValue;
                    }
                }
                else
                {
                    if (prices[i].IsDistanceInRange(score, prices[i - 1]))
                    {
                        return prices[i].PriceValue;
                    }
                }
                if (i == prices.Length - 1)
                {
                    if (prices[i].IsLastInRange(score))
                    {
                        return prices[i].PriceValue;
                    }
                }

            }
        }
        return 100;
    }

    /// <summary>
    /// Returns the first multiplier Score above the given score. Past the last one it returns the
    /// last Score. The array must not be empty.
    /// </summary>
    public int NextMultiple(int score)
    {
        for (int i = 0; i < multipliers.Length; i++)
        {
            if (multipliers[i].Score > score)
            {
                return multipliers[i].Score;
            }
        }
        return multipliers[multipliers.Length - 1].Score;
    }
}
