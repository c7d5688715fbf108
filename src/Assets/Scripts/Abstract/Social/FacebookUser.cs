using System;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// A person on the daily leaderboard: the player, a Facebook friend or one of the bots FBManager
/// makes (bots carry a character and skin id for their picture). Bots are stored as JSON.
/// </summary>
[Serializable]
public class FacebookUser
{
    #region Fields

    public string id;
    public string name;
    public int score;
    public string picture;      // address of the profile picture
    public bool isReal;         // the player or a Facebook friend, false for a bot
    public int idChar;          // character shown for the user, -1 for none
    public int idSkin;          // skin of that character, -1 for none

    [JsonIgnore] public Sprite pic;                         // the profile picture once loaded
    [JsonIgnore] public FBFriendLeaderboardObject fbldb;    // the user's row on the leaderboard

    #endregion

    #region Constructors

    public FacebookUser(string id, string name, int score, string picture, bool isReal, int idChar, int idSkin)
    {
        this.id = id;
        this.name = name;
        this.score = score;
        this.picture = picture;
        this.isReal = isReal;
        this.idChar = idChar;
        this.idSkin = idSkin;
    }

    #endregion
}
