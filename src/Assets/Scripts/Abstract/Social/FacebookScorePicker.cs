using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Reads the scores the app's players posted on Facebook and gives them to the friends FBManager knows.
/// </summary>
public class FacebookScorePicker : SingletonMonoBehaviour<FacebookScorePicker>
{
    #region Methods

    public void GetScores()
    {
        FB.API("/" + FB.AppId + "/scores", HttpMethod.GET, OnScoresReceived);
    }

    private void OnScoresReceived(IResult result)
    {
        if (result.Error != null)
        {
            Debug.Log(result.Error);
            return;
        }

        object data;
        if (!result.ResultDictionary.TryGetValue("data", out data) || !(data is List<object>))
        {
            return;
        }

        List<FacebookUser> friends = SingletonMonoBehaviour<FBManager>.Instance.fbUsers;
        foreach (object entry in (List<object>)data)
        {
            Dictionary<string, object> scoreEntry = (Dictionary<string, object>)entry;
            Dictionary<string, object> user = (Dictionary<string, object>)scoreEntry["user"];
            FacebookUser friend = friends.Find(f => f.id == (string)user["id"]);
            if (friend != null)
            {
                friend.score = Convert.ToInt32(scoreEntry["score"]);
            }
        }
        SingletonMonoBehaviour<ScoreManager>.Instance.CleanTempFBList();
    }

    #endregion
}
